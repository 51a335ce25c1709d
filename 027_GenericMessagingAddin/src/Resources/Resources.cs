namespace GenericMessagingAddin.Resources
{
    /// <summary>
    /// The addin's embedded string table (Resources.resx, read through ResourceLoader): the SL-Recs messages, in
    /// the encoded form ResourceLoader reads.
    /// </summary>
    internal class Resources
    {
    }
}
