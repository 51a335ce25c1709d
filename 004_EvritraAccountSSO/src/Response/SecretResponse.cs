/*
 * Public result holding a secret value and its random number; the constructor's value maps to
 * secretValue and random maps to randomnumber.
 */
namespace Evritra.Account.SSO.Response
{
    public class SecretResponse : SSOResponse
    {
        public SecretResponse() {
            secretValue = null;
            randomnumber = null;
        }

        public SecretResponse(string value, string random, bool success, int status)
            : base(success, status)
        {
            secretValue = value;
            randomnumber = random;
        }

        public string secretValue { get; internal set; }
        public string randomnumber { get; internal set; }
    }
}
