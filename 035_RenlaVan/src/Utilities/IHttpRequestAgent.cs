/*
 * HTTP sending contract that returns body text and HttpWebResponse; the secure method checks the
 * server's key against the strings given to RegisterPublicKeys, which RegistrationAgent registers
 * before each post.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace RenlaVan.Utilities
{
    public interface IHttpRequestAgent
    {
        Task<Tuple<string, System.Net.HttpWebResponse>> SendHttpRequestAsync(string method, Uri url, string body, Dictionary<string, string> headers, string userAgent);

        Task<Tuple<string, System.Net.HttpWebResponse>> SecureSendHttpRequestAsync(string method, Uri url, string body, Dictionary<string, string> headers, string userAgent);

        void RegisterPublicKeys(IEnumerable<string> keys);
    }
}
