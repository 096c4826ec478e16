/*
 * Holds SQL connection settings serialized with Newtonsoft.Json; only PasswordEncrypted is
 * written, and the ignored internal Password decrypts and encrypts through it.
 */
using Newtonsoft.Json;

namespace GALNOREL.ClientData.Model
{
    public class SqlConnectionInfo
    {
        public string Server { get; set; }
        public string Catalog { get; set; }

        public bool ServerAuthentication { get; set; }
        public string UserName { get; set; }

        public string PasswordEncrypted { get; set; }
        [JsonIgnore]
        internal string Password
        {
            get =>
                Services.Encryption.Decrypt(PasswordEncrypted, "<ENCRYPTION-KEY>");
            set => PasswordEncrypted = Services.Encryption.Encrypt(value, "<ENCRYPTION-KEY>");
        }
    }
}
