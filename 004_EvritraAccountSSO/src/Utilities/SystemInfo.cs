/*
 * Gathers the machine's model, serial number, family and brand once, from the raw SMBIOS table
 * with registry overrides. The constructor fills raw from the firmware table or from WMI.
 * ParseSMBiosTable walks that table with GetLengthOfStructure and GetString and fills the smbios
 * fields. Only afterwards are the public properties chosen from registry values or from those
 * fields. All of this runs inside the first Instance access, and the results do not change
 * afterwards.
 */
using System;
using System.Linq;
using System.Management;
using System.Text;

namespace Evritra.Account.SSO.Utilities
{
    /// <summary>Gathers System Info </summary>
    internal class SystemInfo
    {
        /// <summary>
        /// Zero byte that ends each SMBIOS string and, when doubled, ends each structure's string
        /// set.
        /// </summary>
        private const byte NULL = 0;  // Null Terminator in C#
        private static SystemInfo instance = null;
        private static readonly object mLock = new object();
        /// <summary>
        /// Raw SMBIOS structure table starting at the first structure's header; every offset in the
        /// parsers indexes into it.
        /// </summary>
        private byte[] raw = null;
        private string smbiosModelNumber = null;
        private string smbiosSerialNumber = null;
        private string smbiosFamily = null;
        
        public static SystemInfo Instance
        {
            get
            {
                // Double-checked lock: the outer test skips locking once the instance exists. The
                // inner test stops two threads that both saw null from each constructing one.
                if (instance == null)
                {
                    lock (mLock)
                    {
                        if (instance == null)
                        {
                            instance = new SystemInfo();
                        }
                    }
                }
                return instance;
            }
        }

        public string modelNumber { get; private set; }
        public string serialNumber { get; private set; }
        public string brand { get; private set; }
        public string family { get; private set; }
        public string subbrand { get; private set; }

        /// <summary>
        /// The firmware table is read first, with the WMI copy as the fallback. Non-blank values
        /// under Evritra\MachineInfo override the SMBIOS values. Any exception leaves the
        /// remaining properties null.
        /// </summary>
        private SystemInfo()
        {
            // Parsing must finish before the registry reads below, because each override falls
            // back to an smbios field that parsing fills.
            try
            {
                raw = NativeMethods.GetSMBiosTable();
                if (raw == null || raw.Length == 0)
                {   
                    GetSMBiosTableFromWMI();
                }

                ParseSMBiosTable();

                // Read from SOFTWARE\Evritra\MachineInfo under the local machine or its
                // Wow6432Node copy; a blank or missing value keeps the SMBIOS value.
                string modelNumberFromRegistry = ReadStringValueFromRegistryHKLMSoftware("MTM", @"Evritra\MachineInfo");
                modelNumber = string.IsNullOrWhiteSpace(modelNumberFromRegistry) ? smbiosModelNumber : modelNumberFromRegistry;

                string serialNumberFromRegistry = ReadStringValueFromRegistryHKLMSoftware("SerialNumber", @"Evritra\MachineInfo");
                serialNumber = string.IsNullOrWhiteSpace(serialNumberFromRegistry) ? smbiosSerialNumber : serialNumberFromRegistry;

                string versionFromRegistry = ReadStringValueFromRegistryHKLMSoftware("Version", @"Evritra\MachineInfo");
                family = string.IsNullOrWhiteSpace(versionFromRegistry) ? smbiosFamily : versionFromRegistry;

                // No SMBIOS fallback here: brand stays null unless BrandName is set in the
                // registry.
                brand = ReadStringValueFromRegistryHKLMSoftware("BrandName", @"Evritra\MachineInfo");

                // Takes the first space-separated word of family, so "Series 5 Pro" gives
                // "Series"; a blank family gives null.
                subbrand = string.IsNullOrWhiteSpace(family) ? null : family.Split(' ')[0];

            }
            catch
            { }
        }

        /// <summary>
        /// Tries the native SOFTWARE path, then the Wow6432Node path used for the 32-bit view; the
        /// first non-blank result wins.
        /// </summary>
        private string ReadStringValueFromRegistryHKLMSoftware(string name, string keyname)
        {
            string regPath1 = @"SOFTWARE\" + keyname;
            string regPath2 = @"SOFTWARE\Wow6432Node\" + keyname;

            string versionFromRegistry = RegistryAccess.ReadStringValueFromRegistry(name, regPath1, HKLM: true);
            if (!string.IsNullOrWhiteSpace(versionFromRegistry))
                return versionFromRegistry;

            versionFromRegistry = RegistryAccess.ReadStringValueFromRegistry(name, regPath2, HKLM: true);
            return versionFromRegistry;
        }

        private void ParseSMBiosTable()
        {
            byte brandType = 0;
            byte enclosureType = 0;
            string identifySerialNumber = null;
            string identifiedSerialNumber = null;


            if (raw != null && raw.Length > 0)
            {
                int itemCount = 0;
                // Each pass jumps to the next structure by its full length, which is the formatted
                // part plus its string set.
                for (int p = 0; p < raw.Length; p += GetLengthOfStructure(p))
                {
                    // Type 0 structure: the byte at offset 16 packs brandType in bits 0–2 and
                    // enclosureType in bits 3–7. For 0x13, brandType is 3 and enclosureType is 2.
                    // An index past the end of raw throws, and the catch keeps the previous
                    // values.
                    if (raw[p] == NULL)
                    {
                        try
                        {
                            brandType = (byte)(raw[p + 16] & 7);
                            enclosureType = (byte)((raw[p + 16] & 0xF8) >> 3);
                        }
                        catch
                        {}

                        // Types 0, 1 and 2 each add to itemCount, and the walk stops after three
                        // of them; other types never count.
                        if (3 <= ++itemCount) break;
                        continue;
                    }

                    // Type 1 structure; each byte read at an offset here is a 1-based string
                    // number handed to GetString, not text.
                    if (1 == raw[p])
                    {
                        // Only the first type 1 structure sets the model, while the serial below
                        // is overwritten by each later one.
                        if (smbiosModelNumber == null)
                        {
                            smbiosModelNumber = GetString(raw[p + 5 /* 0x05 = model number */], p);
                        }

                        identifySerialNumber = GetString(raw[p + 7 /* 0x07 = string serial number */], p);

                        if (smbiosFamily == null)
                        {
                            smbiosFamily = GetString(raw[p + 6 /* 0x06 = family */], p);

                            // An absent or empty string at offset 6 falls back to the string
                            // numbered at offset 0x1A.
                            if (smbiosFamily == null || smbiosFamily.Length == 0)
                            {
                                smbiosFamily = GetString(raw[p + 0x1A /* 0x1A = SKU Number */], p);
                            }
                        }

                        if (3 <= ++itemCount) break;
                        continue;
                    }

                    // Type 2 structure; its string number at offset 7 supplies the serial used
                    // when IsIdeaPad holds.
                    if (2 == raw[p])
                    {
                        //MB_STRUC
                        // Location:  Bit4 - 1: Chassis/motherboard's enclosure
                        // Type:  0x02 - Motherboard (includes processor, memory, I/O).

                        identifiedSerialNumber = GetString(raw[p + 7], p);
                        if (3 <= ++itemCount) break;
                    }
                }

                if (smbiosSerialNumber == null)
                {
                    // With brandType 3 and enclosureType 2 the type 2 serial is taken, otherwise
                    // the type 1 serial. Either may be null if its structure was absent.
                    if (IsIdeaPad(brandType, enclosureType))
                    {
                        //Identified SN is SN of main mainboard
                        smbiosSerialNumber = identifiedSerialNumber;
                    }
                    else
                    {
                        smbiosSerialNumber = identifySerialNumber;
                    }
                }
            }
        }

        private bool IsIdeaPad(byte _brandType, byte _enclosureType)
        {
            return (_brandType == 3 && _enclosureType == 2);
        }

        /// <summary>
        /// Starts at the formatted length in byte 1 and scans to the double zero that ends the
        /// string set. Example: a length of 27 followed by "AB\0C\0\0" stops at l = 31 and returns
        /// 33.
        /// </summary>
        private int GetLengthOfStructure(int p)
        {
            int l = raw[p + 1];
            while (raw[p + l] != NULL || raw[p + l + 1] != NULL) l++;
            return (l + 2);
        }

        /// <summary>
        /// strNum is the 1-based string number; 0, or an empty string set, gives null.
        /// </summary>
        private string GetString(int strNum, int p)
        {
            int i = 1;
            // Moves p past the formatted part onto the first string.
            p += raw[p + 1];
            if (strNum == 0 || raw[p] == NULL)
            {
                return null;
            }

            if (strNum != 1)
            {
                // Skips strNum − 1 strings. With "AB\0C\0\0" and strNum 2, p ends on "C", which is
                // returned.
                while (strNum != i)
                {
                    while (raw[p] != NULL) p++;
                    p++;
                    i++;
                }
            }

            int c = 0;
            while (raw[p + c] != NULL) c++;
            if (c == 0)
            {
                return null;
            }

            // Decodes as ASCII, so bytes above 0x7F become '?'.
            return Encoding.ASCII.GetString(raw, p, c);
        }

        /// <summary>
        /// Fallback source: the first MSSMBios_RawSMBiosTables object in root\WMI. Its SMBiosData
        /// array replaces raw and is parsed from offset 0. Returns true only for a non-empty array;
        /// any failure returns false and leaves raw unchanged unless the object was read.
        /// </summary>
        private bool GetSMBiosTableFromWMI()
        {
            bool bRV = false;

            try
            {
                ManagementObjectSearcher objRaw = new ManagementObjectSearcher(@"root\WMI", "SELECT SMBiosData FROM MSSMBios_RawSMBiosTables");
                ManagementObjectCollection wmic = objRaw.Get();
                if (wmic != null)
                {
                    ManagementObject mo = wmic.OfType<ManagementObject>().FirstOrDefault();
                    if (mo != null)
                    {
                        raw = (byte[])mo["SMBiosData"];
                    }
                    if (raw != null && raw.Length > 0)
                    {
                        bRV = true;
                    }
                }
            }
            catch (Exception) {}
            return bRV;
        }

    }
}
