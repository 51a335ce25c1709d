/*
 * Turns a hex string into bytes, two characters per byte. For example, "0aFF" gives 0x0A and 0xFF.
 */
using Evritra.VantageService.Utilities.LogUtil;
using System;
using System.Security;

namespace NormeVik.Engine.Utils
{
    internal class ConversionUtils
    {
        public static byte[] HexStringToByteArray(string hexString)
        {
            int NumberChars = hexString.Length;
            byte[] bytes = new byte[NumberChars / 2];

            // An odd length is logged and rejected. Characters that are not hex make
            // Convert.ToByte throw a FormatException.
            if (NumberChars % 2 != 0)
            {
                Logger.Log(Logger.Level.Error, $"[HexStringToByteArray] Invalid hex string detected");
                throw new SecurityException("Invalid hex string detected");
            }

            for (int i = 0; i < NumberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hexString.Substring(i, 2), fromBase: 16);
            }

            return bytes;
        }
    }
}
