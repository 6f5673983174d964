/*
 * Tests the broker setup wizard page by page, calling private handlers by reflection. Any message
 * boxes are answered automatically and their texts returned. Refused and Accepted call a page's
 * CloseFromNext handler directly. A refusal sets the event's Page back to the page itself and
 * shows exactly one message. An acceptance shows nothing and leaves Page null. Service settings
 * are checked through the sc.exe tool, both after Next and in a newly opened form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BxServiceBrokerConf;
using BxServiceLib.Configuration;
using Gui.Wizard;
using Xunit;
using static Tests.TestEnvironment;

namespace Tests
{
    public class WizardTests
    {
        private static SBConfigForm NewWizard()
        {
            NewConfiguration(false);
            NewBrokerService();
            return new SBConfigForm();
        }

        private static string Text(SBConfigForm form, string control)
        {
            return Field<Control>(form, control).Text;
        }

        private static void SetText(SBConfigForm form, string control, string text)
        {
            Field<Control>(form, control).Text = text;
        }

        private static List<string> Click(SBConfigForm form, string button)
        {
            // The wizard's private button handler is called with a null sender; every message box
            // is answered OK and its text collected.
            return AnswerMessageBoxes(DialogResult.OK, () => Call(Field<Wizard>(form, "wizard1"), button, null, EventArgs.Empty));
        }

        private static WizardPage Current(SBConfigForm form)
        {
            var wizard = Field<Wizard>(form, "wizard1");
            // myIndex is the wizard's private position in its page list.
            return wizard.Pages[Field<int>(wizard, "myIndex")];
        }

        /// <summary>
        /// Closes the page as Next does and returns the messages shown; the page must stay.
        /// </summary>
        private static string Refused(SBConfigForm form, string page)
        {
            var own = Field<WizardPage>(form, page);
            // Page starts null, so after the call it tells whether the handler kept the wizard on
            // the page.
            var args = new PageEventArgs(null);
            var texts = AnswerMessageBoxes(DialogResult.OK, () => Call(form, page + "_CloseFromNext", own, args));
            Assert.Same(own, args.Page);
            return texts.Single();
        }

        private static void Accepted(SBConfigForm form, string page)
        {
            var args = new PageEventArgs(null);
            Assert.Empty(AnswerMessageBoxes(DialogResult.OK, () => Call(form, page + "_CloseFromNext", Field<WizardPage>(form, page), args)));
            Assert.Null(args.Page);
        }

        [Fact]
        public void ServicePageShowsServiceAndGetUsersKeepsCurrentAccount()
        {
            using (var form = NewWizard())
            {
                Assert.Equal(SBConfigForm.SERVICE_TITLE, Field<Header>(form, "header1").Title);
                Assert.Equal(new[] { "LocalSystem", "50231", "Auto", "Running" }, new[] { "comboBoxServiceUser", "textBoxPort", "comboBoxStartMode", "textBoxServiceState" }.Select(c => Text(form, c)));
                Assert.True(Field<CheckBox>(form, "chkExitOnModuleStartError").Checked);

                // Fetching users adds local accounts but must not replace the account currently
                // shown.
                Call(form, "buttonGetUsers_Click", null, EventArgs.Empty);
                var users = Field<ComboBox>(form, "comboBoxServiceUser");
                Assert.Contains(".\\root", users.Items.Cast<string>());
                Assert.Contains("LocalSystem", users.Items.Cast<string>());
                Assert.Equal("LocalSystem", users.Text);
            }
        }

        [Fact]
        public void ServicePageNextAppliesChangesRestartsAndMovesOnThenBackReturns()
        {
            using (var form = NewWizard())
            {
                // Before Next the service has no restart action; after it, the failure action
                // restarts after 60000 ms.
                Assert.DoesNotContain("RESTART", Tool("sc.exe", "qfailure BXServiceBroker"));
                SetText(form, "comboBoxServiceUser", ".\\root");
                SetText(form, "textBoxPassword", "pw");
                SetText(form, "textBoxPort", "50240");
                SetText(form, "comboBoxStartMode", "Manual");
                // Next must apply the account, port and start mode without showing any message.
                Assert.Empty(Click(form, "myButtonNext_Click"));
                Assert.Same(Field<WizardPage>(form, "wizardPageAdminPage"), Current(form));
                Assert.Equal(SBConfigForm.ADMIN_PAGE_TITLE, Field<Header>(form, "header1").Title);

                Assert.Empty(Click(form, "myButtonBack_Click"));
                Assert.Same(Field<WizardPage>(form, "wizardPageService"), Current(form));
                Assert.Equal(SBConfigForm.SERVICE_TITLE, Field<Header>(form, "header1").Title);
            }
            Assert.Contains("RESTART -- Delay = 60000", Tool("sc.exe", "qfailure BXServiceBroker"));
            // A newly built form reads back the values that were applied.
            using (var reopened = new SBConfigForm())
                Assert.Equal(new[] { ".\\root", "50240", "Manual", "Running" }, new[] { "comboBoxServiceUser", "textBoxPort", "comboBoxStartMode", "textBoxServiceState" }.Select(c => Text(reopened, c)));
        }

        [Fact]
        public void ServicePageShowsToolMessageForUnknownService()
        {
            NewConfiguration(false);
            // The variable points sc at a file in a new empty folder, so BXServiceBroker is not
            // found.
            Environment.SetEnvironmentVariable("SC_STANDIN_STORE", Path.Combine(NewFolder(), "services.xml"));
            SBConfigForm form = null;
            // The constructor itself already shows the tool's message, so the form is created
            // inside the answering call.
            Assert.Contains("The specified service does not exist", AnswerMessageBoxes(DialogResult.OK, () => form = new SBConfigForm()).Single());
            using (form)
            {
                SetText(form, "textBoxPassword", "pw");
                Assert.Contains("The specified service does not exist", Refused(form, "wizardPageService"));
            }
        }

        [Fact]
        public void PageChecksKeepTheWizardOnThePage()
        {
            using (var form = NewWizard())
            {
                Assert.Equal("Please enter a password", Refused(form, "wizardPageAdminPage"));
                SetText(form, "textBoxAdminPage", "secret");
                Accepted(form, "wizardPageAdminPage");
                // Accepting the admin page copies its text into myWebPassword.
                Assert.Equal("secret", Field<string>(form, "myWebPassword"));

                SetText(form, "textBoxDBPort", "x");
                // The database checks run in order: a numeric port, then a database type, then the
                // server name, then the connection.
                Assert.Equal("Port must be a number", Refused(form, "wizardPageDatabase"));
                SetText(form, "textBoxDBPort", "1");
                Assert.Equal("Please select database type", Refused(form, "wizardPageDatabase"));
                var type = Field<ComboBox>(form, "comboBoxDBType");
                type.SelectedItem = "HANADB";
                // Choosing HANADB fills in port 30015 and user SYSTEM; the user stays SYSTEM after
                // switching to MSSQL.
                Assert.Equal(new[] { "30015", "SYSTEM" }, new[] { Text(form, "textBoxDBPort"), Text(form, "textBoxSQLUsername") });
                type.SelectedItem = "MSSQL 2019";
                SetText(form, "textBoxDBPort", "1");
                SetText(form, "textBoxDBServer", "(local)");
                Assert.StartsWith("Server name = (local) will not work", Refused(form, "wizardPageDatabase"));
                SetText(form, "textBoxDBServer", "localhost");
                Assert.Equal("Cannot connect to database, Server=localhost Port=1 User=SYSTEM", Refused(form, "wizardPageDatabase"));

                Assert.Equal("Please select company", Refused(form, "wizardPageSAPConnection"));

                SetText(form, "textBoxWMSLocation", "/no/such/folder");
                Assert.Equal("Invalid WMS location", Refused(form, "wizardPageWMSLocation"));
                string folder = NewFolder();
                SetText(form, "textBoxWMSLocation", folder);
                string missing = Refused(form, "wizardPageWMSLocation");
                Assert.StartsWith("WMS WebAPI file " + folder, missing);
                // The message begins with "WMS WebAPI file " (16 characters) and ends with 10
                // more, so this cuts out the expected file path.
                string dll = missing.Substring(16, missing.Length - 26);
                File.WriteAllText(dll, "");
                Accepted(form, "wizardPageWMSLocation");
                // Once that file exists, the page accepts it and stores the full file path rather
                // than the folder.
                Assert.Equal(dll, Field<string>(form, "myWMSLocation"));
            }
        }

        [Fact]
        public void CancelAsksAndNoKeepsTheWizardOpen()
        {
            using (var form = NewWizard())
            {
                // The form is shown so that Visible really reflects whether answering No closed
                // it.
                form.Show();
                var texts = AnswerMessageBoxes(DialogResult.No, () => Call(Field<Wizard>(form, "wizard1"), "myButtonCancel_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "Are you sure you want to close this?" }, texts);
                Assert.True(form.Visible);
            }
        }
    }
}
