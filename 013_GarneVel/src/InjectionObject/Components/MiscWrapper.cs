/*
 * Offers script callers two WinRT helpers: hex-encoded hashing of a UTF-8 string with a hash
 * algorithm named by the caller, and creation of a date-time formatter from a template.
 */
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities;
using Windows.Globalization.DateTimeFormatting;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;

namespace GarneVel.InjectionObject.Components;

[ComVisible(true)]
[ClassInterface(ClassInterfaceType.None)]
public class MiscWrapper
{
    /// <summary>
    /// The algorithm name goes straight to HashAlgorithmProvider. In the null branch the method
    /// logs and returns an empty string, so an empty result means no hash was produced.
    /// </summary>
    public string GetHash(string source, string algorithm)
    {
        var buffMsg = CryptographicBuffer.ConvertStringToBinary(source, BinaryStringEncoding.Utf8);
        var hashAlgorithmProvider = HashAlgorithmProvider.OpenAlgorithm(algorithm);
        if (hashAlgorithmProvider == null)
        {
            LogUtil.Logger.Error("Invalid hash algorithm: " + algorithm);
        }
        else
        { 
            var hashBuff = hashAlgorithmProvider.HashData(buffMsg);
            return CryptographicBuffer.EncodeToHexString(hashBuff);
        }

        return string.Empty;
    }

    /// <summary>
    /// The template is passed unchanged to DateTimeFormatter, and any exception from that
    /// constructor is not caught here.
    /// </summary>
    public DateTimeFormatter GetDateTimeFormater(string template)
    {
        return new DateTimeFormatter(template);
    }
}
