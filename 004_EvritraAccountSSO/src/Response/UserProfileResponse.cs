/*
 * Public profile result that keeps the server's JSON body as an unparsed string beside success and
 * status.
 */
namespace Evritra.Account.SSO.Response
{
    public class UserProfileResponse: SSOResponse
    {
        public UserProfileResponse() {
            jsonResponse = null;
        }

        public UserProfileResponse(string jsonResponse, bool success, int status) :
            base(success, status)
        {
          this.jsonResponse = jsonResponse;
        }

        public string jsonResponse { get; internal set; }
    }
}
