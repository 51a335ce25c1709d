// Replacement for the BsDiff package, which no registry here serves: only BinaryPatch.Apply, the
// member the config agent calls. It reads patches in the BSDIFF40 format (a header, then bzip2
// blocks of control triples, diff bytes and extra bytes); bzip2 comes from SharpZipLib.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace BsDiff
{
    public static class BinaryPatch
    {
        private const int HeaderSize = 32;

        /// <summary>
        /// Writes to output the file that the patch makes from input. openPatchStream is called
        /// once for each of the three blocks, each time for a fresh stream over the whole patch.
        /// </summary>
        public static void Apply(Stream input, Func<Stream> openPatchStream, Stream output)
        {
            long controlLength, diffLength, newSize;
            using (var patch = openPatchStream())
            {
                var header = ReadExactly(patch, HeaderSize);
                if (header[0] != 'B' || header[1] != 'S' || header[2] != 'D' || header[3] != 'I' ||
                    header[4] != 'F' || header[5] != 'F' || header[6] != '4' || header[7] != '0')
                    throw new InvalidDataException("Corrupt patch: bad magic.");
                controlLength = ReadOffset(header, 8);
                diffLength = ReadOffset(header, 16);
                newSize = ReadOffset(header, 24);
                if (controlLength < 0 || diffLength < 0 || newSize < 0)
                    throw new InvalidDataException("Corrupt patch: bad header lengths.");
            }

            var old = new byte[input.Length];
            input.Position = 0;
            var oldBytes = ReadExactly(input, old.Length);

            using (var control = OpenBlock(openPatchStream, HeaderSize))
            using (var diff = OpenBlock(openPatchStream, HeaderSize + controlLength))
            using (var extra = OpenBlock(openPatchStream, HeaderSize + controlLength + diffLength))
            {
                long newPos = 0, oldPos = 0;
                while (newPos < newSize)
                {
                    var triple = ReadExactly(control, 24);
                    long add = ReadOffset(triple, 0), copy = ReadOffset(triple, 8), seek = ReadOffset(triple, 16);
                    if (add < 0 || copy < 0 || newPos + add + copy > newSize)
                        throw new InvalidDataException("Corrupt patch: bad control triple.");

                    var bytes = ReadExactly(diff, (int)add);
                    for (int i = 0; i < add; i++)
                    {
                        long o = oldPos + i;
                        if (o >= 0 && o < oldBytes.Length)
                            bytes[i] += oldBytes[o];
                    }
                    output.Write(bytes, 0, bytes.Length);
                    newPos += add;
                    oldPos += add;

                    bytes = ReadExactly(extra, (int)copy);
                    output.Write(bytes, 0, bytes.Length);
                    newPos += copy;
                    oldPos += seek;
                }
            }
        }

        private static Stream OpenBlock(Func<Stream> openPatchStream, long offset)
        {
            var patch = openPatchStream();
            patch.Seek(offset, SeekOrigin.Begin);
            return new BZip2InputStream(patch);
        }

        /// <summary>Offsets are 64-bit little-endian magnitudes with the sign in the top bit.</summary>
        private static long ReadOffset(byte[] buffer, int start)
        {
            long value = buffer[start + 7] & 0x7F;
            for (int i = 6; i >= 0; i--)
                value = value * 256 + buffer[start + i];
            return (buffer[start + 7] & 0x80) != 0 ? -value : value;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new InvalidDataException("Corrupt patch: unexpected end of data.");
                read += n;
            }
            return buffer;
        }
    }
}
