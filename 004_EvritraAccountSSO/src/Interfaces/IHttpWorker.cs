/*
 * Contract for sending one HTTP request and returning its body as text.
 */
namespace Evritra.Account.SSO.Interfaces
{
    internal interface IHttpWorker
    {
        int Timeout { get; set; }
        string Request(string url, string method, string contentType, string payload);
    }
}
