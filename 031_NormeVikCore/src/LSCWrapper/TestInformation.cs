/*
 * Parses a test identifier into six parts and holds them as a value object. It can be built from
 * an XML element, a raw line or an id string, and read from or written to XML. Every entry point
 * except FromTestId goes through ParseOriginalValue, which splits on ":::" and "." and requires
 * exactly six non-empty parts. The static factories catch parse failures and return null instead
 * of throwing. Equality and hashing use only OriginalValue, so properties changed after parsing do
 * not affect comparisons.
 */
using Evritra.VantageService.Utilities;
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace NormeVik.Core.LSCWrapper
{
    public sealed class TestInformation : IXmlSerializable, IEquatable<TestInformation>
    {
        /// <summary>
        /// The raw string that the other properties are derived from, and the only input to Equals
        /// and GetHashCode.
        /// </summary>
        public string OriginalValue { get; set; }
        /// <summary>
        /// After parsing, this is the first segment with every "TEST_" occurrence removed.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
        public string Id { get; set; }
        public string ModuleId { get; set; }
        public string DiagnosticId { get; set; }
        public string ShortParameter { get; set; }
        public string Supported { get; set; }
        public string GroupId { get; set; }
        public string ModuleName { get; set; }

        /// <summary>
        /// The description attribute is read, but a successful ParseOriginalValue then replaces it
        /// with Name + "_DESCRIPTION", so the attribute's text is not kept. An id attribute that
        /// fails to parse leads to null.
        /// </summary>
        public static TestInformation FromXmlElement(XmlElement el)
        {
            try
            {
                var ti = new TestInformation
                {
                    OriginalValue = el.GetAttribute("id"),
                    Description = el.GetAttribute("description")
                };

                ti.ParseOriginalValue(ti.OriginalValue);

                return ti;
            }
            catch
            {
                    // Any failure here returns null, including a null element and a bad id.
                    return null;
            }
        }
        /// <summary>
        /// MemberwiseClone copies each property reference, and strings are immutable, so setting a
        /// property on the copy leaves the source unchanged.
        /// </summary>
        public TestInformation ShallowCopy()
        {
            return (TestInformation)this.MemberwiseClone();
        }

        /// <summary>
        /// Example: "TEST_FOO:::1:::2:::3:::abc:::yes" gives Name FOO, ModuleId 1, DiagnosticId 2,
        /// Id 3, ShortParameter abc and Supported yes. A null line, a wrong part count or a
        /// non-alphanumeric fifth part returns null.
        /// </summary>
        public static TestInformation FromLSCOutputLine(string line)
        {
            try
            {
                var ti = new TestInformation
                {
                    OriginalValue = line
                };

                ti.ParseOriginalValue(line);

                return ti;
            }
            catch
            {
                return null;
            }
        }

        public static TestInformation FromLSCOutputLineWithDetachedName(string name, string line)
        {
            // Name "Fan" with line " 1.2.3.x.y " becomes "TEST_Fan:::1.2.3.x.y", which splits into
            // six parts. A null line throws at Trim here, before the guarded parse in
            // FromLSCOutputLine.
            return FromLSCOutputLine(string.Join(":::", new[] { "TEST_" + name, line.Trim() }));
        }

        /// <summary>
        /// Splits on its own instead of calling ParseOriginalValue. Empty segments are kept, and
        /// neither the part count nor ShortParameter is checked. Fewer than six parts raise
        /// IndexOutOfRangeException, which is logged and turned into null. Parts after the sixth
        /// are ignored.
        /// </summary>
        public static TestInformation FromTestId(string id)
        {
            LogUtil.Logger.Info("[Start] TestInformation");
            LogUtil.Logger.Trace("[Parameter] TestInformation: " + id);
            try
            {
                // Mixed separators are accepted, so "TEST_A:::1.2.3.p.s" also yields six parts.
                var data = id.Trim().Split(new[] { ":::", "." }, StringSplitOptions.None); //New LSC; they have delimter= dot.
                var name = data[0].Replace("TEST_", "");

                return new TestInformation
                {
                    OriginalValue = id,
                    Name = name,
                    Description = name + "_DESCRIPTION",
                    ModuleId = data[1],
                    DiagnosticId = data[2],
                    Id = data[3],
                    ShortParameter = data[4],
                    Supported = data[5]
                };
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("[Exception] TestInformation: " + e.Message);
                return null;
            }
            finally
            {
                // Runs on both the success path and the null path, so every Start log line has a
                // matching End.
                LogUtil.Logger.Info("[End] TestInformation");
            }
        }
        /// <summary>
        /// Uses ordinal string equality on OriginalValue only. A null argument gives false.
        /// </summary>
        bool IEquatable<TestInformation>.Equals(TestInformation other)
        {
            return other != null && OriginalValue == other.OriginalValue;
        }

        public override bool Equals(object obj)
        {
            // An object of any other type becomes null through "as" and so compares unequal.
            return ((IEquatable<TestInformation>)this).Equals(obj as TestInformation);
        }

        public override int GetHashCode()
        {
            // Matches Equals: equal OriginalValue strings give equal hashes, and a null
            // OriginalValue hashes to 0.
            return OriginalValue == null ? 0 : OriginalValue.GetHashCode();
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the current element's attributes, then every TestInformation element under it.
        /// When there are several, the last one wins.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            // Captured before moving on, because the loop needs the wrapper's depth to tell where
            // its children end, and an empty wrapper has no children to read.
            var isEmpty = reader.IsEmptyElement;
            var depth = reader.Depth;
            // There is no catch in this method, so an id that fails to parse throws out of
            // ReadXml.
            if (reader.GetAttribute("id") != null)
            {
                OriginalValue = reader.GetAttribute("id");
                Description = reader.GetAttribute("description");
                ParseOriginalValue(OriginalValue);
            }
            // Stops at the first node back at the wrapper's depth, which is its end tag.
            while (!isEmpty && reader.Read() && reader.Depth > depth)
            {
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "TestInformation"))
                {
                    // A child element without an id passes null to ParseOriginalValue, which then
                    // throws at Trim.
                    OriginalValue = reader.GetAttribute("id");
                    Description = reader.GetAttribute("description");
                    ParseOriginalValue(OriginalValue);
                }
            }
            // Moves past the end tag, or past the empty element itself, so the caller's reader is
            // left on the next node.
            reader.Read();
        }

        /// <summary>
        /// Stores the line first, so OriginalValue is set even when parsing then throws. Name,
        /// ModuleId and the other parts are assigned only when there are exactly six parts, and
        /// they stay set if the ShortParameter check fails.
        /// </summary>
        private void ParseOriginalValue(string line)
        {
            OriginalValue = line;
            // Empty pieces are dropped, so "1..2" or "A::::::B" counts as a single separator.
            var splits = line.Trim().Split(new string[] { ":::", "." }, StringSplitOptions.RemoveEmptyEntries);
            if (splits.Length != 6)
            {
                throw new Exception(string.Format("Unable to parse line: {0}", line));
            }
            // Replace removes "TEST_" wherever it appears, so "TEST_A_TEST_B" becomes "A_B".
            var name = splits[0].Replace("TEST_", "");
            Name = name;
            Description = name + "_DESCRIPTION";
            ModuleId = splits[1];
            DiagnosticId = splits[2];
            Id = splits[3];
            ShortParameter = splits[4];
            Supported = splits[5];

            // ShortParameter must be one or more ASCII letters or digits, so "a-b" or "x y"
            // throws.
            if (!Regex.IsMatch(ShortParameter, "^[a-zA-Z0-9]+$"))
                 throw new Exception(string.Format("Invalid short parameter: {0}", ShortParameter));
        }

        /// <summary>
        /// Writes attributes only; the serializer opens and closes the element. On read, ReadXml
        /// takes id and description and ignores name, rebuilding it from id.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("id", OriginalValue);
            writer.WriteAttributeString("name", PrettyName(Name));
            writer.WriteAttributeString("description", Description);
        }

        /// <summary>
        /// Example: "BATTERY_HEALTH" is lowercased to "battery_health", its underscores become
        /// spaces, and the current culture title-cases it to "Battery Health". A null name throws.
        /// </summary>
        internal static string PrettyName(string name)
        {
            var textInfo = CultureInfo.CurrentCulture.TextInfo;
            var niceName = name.Trim()
                .ToLowerInvariant()
                .Replace("TEST_", "")
                .Replace("_", " ");
            return textInfo.ToTitleCase(niceName);
        }

    }
}
