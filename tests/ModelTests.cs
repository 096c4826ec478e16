/*
 * Checks two model helpers: GetDescription on enum values, and the JSON form of SqlConnectionInfo,
 * whose password must travel only encrypted.
 */
using System;
using System.ComponentModel;
using GALNOREL.ClientData.Model;
using Newtonsoft.Json;
using Xunit;

namespace GALNOREL.ClientData.Tests
{
    public class ModelTests
    {
        [Flags]
        private enum Sample
        {
            [Description("First value")]
            First = 1,
            Second = 2
        }

        [Fact]
        public void GetDescriptionGivesTheDescriptionElseTheName()
        {
            Assert.Equal("First value", Sample.First.GetDescription());
            Assert.Equal("Second", Sample.Second.GetDescription());
            // Combined flags are expected as the comma-separated names, with First given by name
            // even though it has a Description.
            Assert.Equal("First, Second", (Sample.First | Sample.Second).GetDescription());
            // An int rather than an enum value is expected to give null.
            Assert.Null(5.GetDescription());
        }

        [Fact]
        public void ConnectionSettingsWriteOnlyTheEncryptedPassword()
        {
            var json = JsonConvert.SerializeObject(new SqlConnectionInfo { Server = "db", Catalog = "ClientData", Password = "sql-secret" });

            Assert.DoesNotContain("sql-secret", json);
            Assert.Contains("PasswordEncrypted", json);
            // Deserializing must rebuild the plain password from the encrypted field alone.
            Assert.Equal("sql-secret", JsonConvert.DeserializeObject<SqlConnectionInfo>(json).Password);
        }
    }
}
