namespace Evritra.CertificateValidation
{
    /// <summary>
    /// Result of a signature check. The parts name the good outcome in several spellings; they all
    /// share one value.
    /// </summary>
    public enum TrustStatus
    {
        Trusted = 0,
        Success = Trusted,
        Pass = Trusted,
        TRUSTED = Trusted,
        T_Trusted = Trusted,
        VALID = Trusted,
        Honored = Trusted,
        NotSigned = 1,
        NotTrusted = 2,
        FileNotFound = 3,
        Error = 4,
    }

    /// <summary>Result of checking the certificate a web server presents.</summary>
    public enum TrustStatusSSL
    {
        Trusted = 0,
        NotTrusted = 1,
        Error = 2,
    }
}
