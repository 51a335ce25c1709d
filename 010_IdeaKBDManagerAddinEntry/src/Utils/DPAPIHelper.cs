using System.Security.Cryptography;
using System.Text;

namespace IdeaKBDManagerAddin.Entry.Utils
{
    /// <summary>
    /// DPAPI protection of a string, bound to the machine or to the user.
    /// </summary>
    public static class DPAPIHelper
    {
        public enum KeyType
        {
            UserKey,
            MachineKey
        }

        public static byte[] Encrypt(KeyType keyType, string plainText)
        {
            var scope = keyType == KeyType.MachineKey ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
            return ProtectedData.Protect(Encoding.Unicode.GetBytes(plainText), null, scope);
        }
    }
}
