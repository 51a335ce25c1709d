/*
 * Checks and reads JSON Web Tokens. IsJsonSigned builds an ECDSA public key from a Base64 blob
 * through GetPublicKey, then validates the token's signature, issuer and audience. Decode reads
 * the payload without any validation and writes its claims as JSON-like text, escaping string
 * values with EscapeJson. Each public method logs its exceptions and returns false or an empty
 * string instead of throwing.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.IdentityModel.Tokens.Jwt;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Utilities
{
    public class JwtHelper
    {

        public static bool IsJsonSigned(string jsonContent, string issuer, string audience, string publicKey)
        {
            try
            {
                // GetPublicKey returns null on bad input, and the throw below turns that into a
                // logged error and a false result.
                var pubKey = GetPublicKey(publicKey);

                if(pubKey == null)
                {
                    throw new Exception("public key is null.");

                }

                // The size limit is raised to the maximum, so a large token is not rejected for
                // its size.
                var handler = new JwtSecurityTokenHandler() { MaximumTokenSizeInBytes = int.MaxValue };
                // Lifetime is not validated, so an expired token can still pass. Issuer and
                // audience must equal the given strings, and the signature must verify with this
                // key.
                var tvp = new TokenValidationParameters
                {
                    ValidateLifetime = false,
                    RequireExpirationTime = true,
                    RequireSignedTokens = true,
                    ValidateAudience = true,
                    ValidateIssuer = true,
                    ValidIssuer = issuer,
                    ValidAudience = audience,
                    IssuerSigningKey = new ECDsaSecurityKey(pubKey)
                };

                SecurityToken canonicalToken;
                var validatedToken = handler.ValidateToken(jsonContent, tvp, out canonicalToken);
                // A token that fails any check makes ValidateToken throw, and the catch turns that
                // into false.
                return validatedToken.Identity.IsAuthenticated;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while IsJsonSigned. ErrMsg:{ex.Message}");
            }

            return false;
        }


        public static string Decode(string tokenContent)
        {
            try
            {
                // ReadJwtToken only parses the token and does not check its signature, so call
                // IsJsonSigned first when authenticity matters.
                var handler = new JwtSecurityTokenHandler() { MaximumTokenSizeInBytes = int.MaxValue };
                var token = handler.ReadJwtToken(tokenContent);

                // Each claim goes on its own line, with a comma after every claim except the last.
                // An empty payload gives "{", a newline and "}". Example: claims sub = a"b and
                // admin = true give "sub":"a\"b", and then "admin":true.
                var sb = new StringBuilder("{" + Environment.NewLine);
                var pairs = token.Payload.ToArray();
                for (var i = 0; i < pairs.Length; i++)
                {
                    var pair = pairs[i];
                    var value = pair.Value;
                    // String values are quoted and escaped and booleans are written in lower case;
                    // other values are written with their ToString form, so nested objects or
                    // arrays may not produce valid JSON.
                    if (pair.Value is string)
                    {
                        value = string.Format("\"{0}\"", EscapeJson((string)pair.Value));
                    }
                    else if (pair.Value is bool)
                    {
                        value = (bool)pair.Value ? "true" : "false";
                    }

                    sb.AppendFormat("\"{0}\":{1}", pair.Key, value);

                    if (i != pairs.Length - 1)
                    {
                        sb.Append(",");
                    }

                    sb.Append(Environment.NewLine);
                }

                sb.Append("}");

                return sb.ToString();
            }
            catch(Exception ex)
            {
                LogUtil.Logger.Error($"Exception while Decode. ErrMsg:{ex.Message}");
            }

            return string.Empty;
        }

        private static string EscapeJson(string s)
        {
            var sb = new StringBuilder();
            foreach (var c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.AppendFormat("\\u{0:x4}", (int)c);
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Expects Base64 text of an ECC public key blob. Any failure, including bad Base64, is
        /// logged and gives null.
        /// </summary>
        private static ECDsa GetPublicKey(string publicKey)
        {
            try
            {
                // Mono has no CNG: the same key blob is checked by the CNG stand-in.
                if (Type.GetType("Mono.Runtime") != null) return new Cng.CngECDsa(Convert.FromBase64String(publicKey));

                var cngKey = System.Security.Cryptography.CngKey.Import(Convert.FromBase64String(publicKey), CngKeyBlobFormat.EccPublicBlob);

                return new System.Security.Cryptography.ECDsaCng(cngKey) { HashAlgorithm = CngAlgorithm.ECDsaP384 };

            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while GetPublicKey. ErrMsg:{ex.Message}");
            }

            return null;
        }

    }
}
