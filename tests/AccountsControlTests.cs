/*
 * Drives an AccountsControl inside a shown form through its grid, as a user would. Each test
 * starts from a new database holding two accounts, the first with a password and the second with
 * an empty one, and reloads the control before acting. The tests select rows, click navigator
 * buttons and fill the edit form. The checks read both the grid and what TestSupport.Saved loads
 * back from the database, so an edit counts only once it is committed. Expected messages are the
 * Resources strings themselves, fetched by reflection because those properties are not public.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALNOREL.ClientData.Controls;
using GALNOREL.ClientData.DataAccess.Model;
using GALNOREL.ClientData.Properties;
using Xunit;

namespace GALNOREL.ClientData.Tests
{
    public class AccountsControlTests : IDisposable
    {
        private readonly Form _form = new Form();
        private readonly AccountsControl _accounts = new AccountsControl { Dock = DockStyle.Fill };
        private readonly GridDriver _grid;

        public AccountsControlTests()
        {
            TestSupport.NewDatabase(new[] { "alice", "https://csi.example", "alice-secret" }, new[] { "bob", "https://other.example", "" });
            _form.Controls.Add(_accounts);
            TestSupport.Show(_form);
            _accounts.ReloadData();
            _grid = new GridDriver(_form);
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        [Fact]
        public void ReloadDataShowsTheSavedAccounts()
        {
            Assert.Equal(2, _grid.Rows.RowCount);
            Assert.Equal(new[] { "alice", "bob" }, new[] { _grid.Cell(0, "UserName"), _grid.Cell(1, "UserName") });
            Assert.Equal("https://csi.example", _grid.Cell(0, "SiteUrl"));
        }

        /// <summary>
        /// The third case differs from the seeded first account only in letter case, and is still
        /// expected to be refused as an existing user.
        /// </summary>
        [Theory]
        [InlineData("", "https://new.example", nameof(Resources.UserNameRequired))]
        [InlineData("carol", " ", nameof(Resources.SiteUrlRequired))]
        [InlineData("ALICE", "HTTPS://CSI.EXAMPLE", nameof(Resources.UserExist))]
        public void EditFormRefusesAnInvalidAccount(string userName, string siteUrl, string message)
        {
            // A blank account added to the bound collection becomes row 2, after the two seeded
            // ones, so Select(2) focuses it before Edit opens the form.
            _accounts.Accounts.Add(new UserAccount(_accounts.Accounts.Session));
            _grid.Select(2);
            _grid.Click("Edit");

            _grid.Update("UserName", userName, "SiteUrl", siteUrl);

            Assert.Equal(typeof(Resources).GetProperty(message, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null), _grid.ErrorText);
            Assert.NotNull(_grid.EditForm);
            // Still two saved accounts: a refused Update must commit nothing, and the form stays
            // open for correction.
            Assert.Equal(2, TestSupport.Saved<UserAccount>().Count);
        }

        [Fact]
        public void EditFormSavesTheAccountWithItsPasswordOnlyEncrypted()
        {
            _accounts.Accounts.Add(new UserAccount(_accounts.Accounts.Session));
            _grid.Select(2);
            _grid.Click("Edit");
            _grid.Update("UserName", "carol", "UpdatePassword", "carol-secret", "SiteUrl", "https://csi.example");

            Assert.Null(_grid.EditForm);
            var saved = TestSupport.Saved<UserAccount>().Single(x => x.UserName == "carol");
            Assert.Equal("carol-secret", saved.Password);
            // The model exposes the plain Password while the stored PasswordEncrypted must not
            // contain it.
            Assert.DoesNotContain("carol-secret", saved.PasswordEncrypted);

            _grid.Select(2);
            _grid.Click("Edit");
            // Reopened, the UpdatePassword box starts empty, so leaving it empty on the next
            // Update must keep the stored password, as checked at the end.
            Assert.Equal("", _grid.EditForm.Controls["UpdatePassword"].Text);
            _grid.Update("SiteUrl", "https://moved.example");

            saved = TestSupport.Saved<UserAccount>().Single(x => x.UserName == "carol");
            Assert.Equal("https://moved.example", saved.SiteUrl);
            Assert.Equal("carol-secret", saved.Password);
        }

        [Fact]
        public void RemoveAsksFirstAndDeletesOnlyOnYes()
        {
            _grid.Select(1);
            // The answer is armed before the click because the confirmation box is modal; the
            // timer's tick clicks its button while the box waits.
            TestSupport.AnswerMessageBox("No");
            _grid.Click("Remove");
            Assert.Equal(2, _grid.Rows.RowCount);
            Assert.Equal(2, TestSupport.Saved<UserAccount>().Count);

            TestSupport.AnswerMessageBox("Yes");
            _grid.Click("Remove");
            Assert.Equal(1, _grid.Rows.RowCount);
            Assert.Equal("alice", TestSupport.Saved<UserAccount>().Single().UserName);
        }

        [Fact]
        public void EditFormDoesNotOpenWhileControlsAreDisabled()
        {
            // OnCellDoubleClick is protected, so it is called by reflection to raise the
            // double-click the grid would get from a user.
            var doubleClick = typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic);
            _grid.Select(0);
            _accounts.DisableControls();

            Assert.False(_grid.Grid.EmbeddedNavigator.Controls["Edit"].Enabled);
            // Raised on the inner DataGridView for column 0, row 0, the row focused above.
            doubleClick.Invoke(_grid.Rows, new object[] { new DataGridViewCellEventArgs(0, 0) });
            Assert.Null(_grid.EditForm);

            _accounts.EnableControls();
            doubleClick.Invoke(_grid.Rows, new object[] { new DataGridViewCellEventArgs(0, 0) });
            Assert.NotNull(_grid.EditForm);
        }
    }
}
