/*
 * Runs a six-page wizard that sets up the broker's Windows service, the admin web password, the
 * database connection, the default company database and the WMS folder, then writes the
 * configuration and restarts the service. The constructor loads the stored BXServiceBroker entry,
 * and its WindowsServiceName is the target of every service call afterwards. Each page's
 * CloseFromNext handler validates its input and, on any error, sets e.Page back to itself so the
 * wizard does not advance. Database settings flow from the database page into myDBConfData, then
 * from the company page into myDatabaseEntry, and SaveSettings merges that entry with
 * myWebPassword and myWMSLocation into a freshly loaded configuration. Service page changes are
 * applied, and the service restarted, as soon as that page is left, before the summary is reached.
 */
using BxServiceBroker;
using BxServiceLib.Configuration;
using GarlaVik;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BxServiceBrokerConf
{
    /// <summary>
    /// Holds the wizard state shared between pages in instance fields. Handlers read fields filled
    /// by earlier pages, so a page only works once the pages before it have closed successfully.
    /// </summary>
    public class SBConfigForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Each TITLE and DESCRIPTION pair is copied into header1 by the Show handlers of the
        /// matching page, since all pages share one header control.
        /// </summary>
        public const string SERVICE_TITLE = "Service Broker - Service settings";
        public const string SERVICE_DESCRIPTION = "Specify which system user and port should the service run with";

        public const string DB_CONNECTION_TITLE = "Service Broker - Database connection";
        public const string DB_CONNECTION_DESCRIPTION = "Please provide database (SQL) connection parameters";

        public const string ADMIN_PAGE_TITLE = "Service Broker - Admin Page";
        public const string ADMIN_PAGE_DESCRIPTION = "Specify a password for the Service Broker Administration web page";

        public const string SAP_CONNECTION_TITLE = "Service Broker - Default SAP Company";
        public const string SAP_CONNECTION_DESCRIPTION = "Specify the default SAP Company database";

        public const string SUMMARY_TITLE = "Service Broker - Summary";
        public const string SUMMARY_DESCRIPTION = "Verify requested settings, they will be saved when you press finish";

        public const string WMS_LOCATION_TITLE = "WMS - Location";
        public const string WMS_LOCATION_DESCRIPTION = "Location of the installed WMS Tools";

        /// <summary>
        /// Name of the global parameter that holds the admin web password. SaveSettings removes
        /// every parameter with this name before adding the new one.
        /// </summary>
        public const string ADMIN_PASSWORD = "ADMINPWD";

        /// <summary>
        /// Filled only by wizardPageAdminPage_CloseFromNext. While it is null or empty,
        /// SaveSettings leaves the stored admin password untouched.
        /// </summary>
        string myWebPassword;
        /// <summary>
        /// Holds the full path of the WMS DLL, not the folder. It stays null when the WMS page is
        /// skipped, and the summary then shows an empty location.
        /// </summary>
        string myWMSLocation;

        /// <summary>
        /// The account the service runs as, read in ShowMainPage. buttonGetUsers_Click keeps it in
        /// the user list and resets the box to it.
        /// </summary>
        string myStartUsername;
        /// <summary>
        /// Connection values copied from the database page. They feed the database connection test,
        /// the company list query in Page3Init and the entry built on the company page.
        /// </summary>
        protected DBConfData myDBConfData;
        /// <summary>
        /// The entry that SaveSettings writes. It is replaced whole each time the company page
        /// closes successfully.
        /// </summary>
        protected DatabaseEntry myDatabaseEntry;
        /// <summary>
        /// The BXServiceBroker entry loaded once in LoadSettings. Its WindowsServiceName is the
        /// only source of the service name. SaveSettings loads its own copy of the configuration
        /// rather than writing this one.
        /// </summary>
        protected ServiceEntry myOldServiceEntry;
        /// <summary>
        /// myOldUser, myOldPort and myOldStartMode are baselines set by ShowMainPage. The service
        /// page changes a setting only when the box differs from its baseline.
        /// </summary>
        protected string myOldUser;
        protected int myOldPort;
        protected string myOldStartMode;

        #region Designer code
        private System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.ComboBox comboBoxServiceUser;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxDBType;
        private System.Windows.Forms.TextBox textBoxSQLPassword;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxSQLUsername;
        private System.Windows.Forms.TextBox textBoxDBPort;
        private System.Windows.Forms.TextBox textBoxDBServer;
        private System.Windows.Forms.ComboBox comboBoxSAPCompany;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxSAPPassword;
        private System.Windows.Forms.TextBox textBoxSAPUsername;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// The wizard shows pages in the order of its Pages list (service, admin, database,
        /// company, WMS, summary), not the order the pages were added to Controls.
        /// </summary>
        private Gui.Wizard.Wizard wizard1;
        private Gui.Wizard.WizardPage wizardPageService;
        private Gui.Wizard.WizardPage wizardPageDatabase;
        private Gui.Wizard.WizardPage wizardPageSAPConnection;
        private Gui.Wizard.WizardPage wizardPageSummary;
        private Gui.Wizard.Header header1;
        private System.Windows.Forms.TextBox textBoxSummary;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBoxServiceState;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboBoxStartMode;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox comboBoxLanguage;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.CheckBox chkExitOnModuleStartError;
        private System.Windows.Forms.Label lblExitOnModuleStartError;
        private Gui.Wizard.WizardPage wizardPageAdminPage;
        private System.Windows.Forms.TextBox textBoxAdminPage;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox textBoxDomainPassword;
        private System.Windows.Forms.TextBox textBoxDomainUserName;
        private System.Windows.Forms.Label label16;
        private Label label17;
        private Button buttonGetUsers;
        private Gui.Wizard.WizardPage wizardPageWMSLocation;
        private TextBox textBoxWMSLocation;
        private Label label18;
        private Button buttonGetLocation;
        private FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Creates the controls and wires every page's CloseFromNext, ShowFromNext and ShowFromBack
        /// handler. It must run before Page1Init, Page2Init and ShowMainPage, which fill these
        /// controls.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SBConfigForm));
            this.wizard1 = new Gui.Wizard.Wizard();
            this.wizardPageWMSLocation = new Gui.Wizard.WizardPage();
            this.buttonGetLocation = new System.Windows.Forms.Button();
            this.textBoxWMSLocation = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.wizardPageSAPConnection = new Gui.Wizard.WizardPage();
            this.comboBoxLanguage = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.textBoxSAPPassword = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxSAPUsername = new System.Windows.Forms.TextBox();
            this.comboBoxSAPCompany = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.wizardPageDatabase = new Gui.Wizard.WizardPage();
            this.textBoxDomainPassword = new System.Windows.Forms.TextBox();
            this.textBoxDomainUserName = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxDBType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxSQLPassword = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxSQLUsername = new System.Windows.Forms.TextBox();
            this.textBoxDBServer = new System.Windows.Forms.TextBox();
            this.textBoxDBPort = new System.Windows.Forms.TextBox();
            this.wizardPageAdminPage = new Gui.Wizard.WizardPage();
            this.textBoxAdminPage = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.wizardPageService = new Gui.Wizard.WizardPage();
            this.buttonGetUsers = new System.Windows.Forms.Button();
            this.chkExitOnModuleStartError = new System.Windows.Forms.CheckBox();
            this.lblExitOnModuleStartError = new System.Windows.Forms.Label();
            this.comboBoxStartMode = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxServiceState = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxServiceUser = new System.Windows.Forms.ComboBox();
            this.wizardPageSummary = new Gui.Wizard.WizardPage();
            this.textBoxSummary = new System.Windows.Forms.TextBox();
            this.header1 = new Gui.Wizard.Header();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.wizard1.SuspendLayout();
            this.wizardPageWMSLocation.SuspendLayout();
            this.wizardPageSAPConnection.SuspendLayout();
            this.wizardPageDatabase.SuspendLayout();
            this.wizardPageAdminPage.SuspendLayout();
            this.wizardPageService.SuspendLayout();
            this.wizardPageSummary.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard1
            // 
            this.wizard1.Controls.Add(this.wizardPageWMSLocation);
            this.wizard1.Controls.Add(this.wizardPageSAPConnection);
            this.wizard1.Controls.Add(this.wizardPageDatabase);
            this.wizard1.Controls.Add(this.wizardPageAdminPage);
            this.wizard1.Controls.Add(this.wizardPageService);
            this.wizard1.Controls.Add(this.wizardPageSummary);
            this.wizard1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizard1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wizard1.Location = new System.Drawing.Point(0, 0);
            this.wizard1.Name = "wizard1";
            this.wizard1.Pages.AddRange(new Gui.Wizard.WizardPage[] {
            this.wizardPageService,
            this.wizardPageAdminPage,
            this.wizardPageDatabase,
            this.wizardPageSAPConnection,
            this.wizardPageWMSLocation,
            this.wizardPageSummary});
            this.wizard1.Size = new System.Drawing.Size(467, 314);
            this.wizard1.TabIndex = 1;
            this.wizard1.CloseFromCancel += new System.ComponentModel.CancelEventHandler(this.wizard1_CloseFromCancel);
            // 
            // wizardPageWMSLocation
            // 
            this.wizardPageWMSLocation.Controls.Add(this.buttonGetLocation);
            this.wizardPageWMSLocation.Controls.Add(this.textBoxWMSLocation);
            this.wizardPageWMSLocation.Controls.Add(this.label18);
            this.wizardPageWMSLocation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageWMSLocation.IsFinishPage = false;
            this.wizardPageWMSLocation.Location = new System.Drawing.Point(0, 0);
            this.wizardPageWMSLocation.Name = "wizardPageWMSLocation";
            this.wizardPageWMSLocation.Size = new System.Drawing.Size(467, 266);
            this.wizardPageWMSLocation.TabIndex = 5;
            this.wizardPageWMSLocation.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPageWMSLocation_CloseFromNext);
            this.wizardPageWMSLocation.ShowFromBack += new System.EventHandler(this.wizardPageWMSLocation_ShowFromBack);
            this.wizardPageWMSLocation.ShowFromNext += new System.EventHandler(this.wizardPageWMSLocation_ShowFromNext);
            // 
            // buttonGetLocation
            // 
            this.buttonGetLocation.Location = new System.Drawing.Point(380, 81);
            this.buttonGetLocation.Name = "buttonGetLocation";
            this.buttonGetLocation.Size = new System.Drawing.Size(75, 23);
            this.buttonGetLocation.TabIndex = 21;
            this.buttonGetLocation.Text = "Get Location";
            this.buttonGetLocation.UseVisualStyleBackColor = true;
            this.buttonGetLocation.Click += new System.EventHandler(this.buttonGetLocation_Click);
            // 
            // textBoxWMSLocation
            // 
            this.textBoxWMSLocation.Location = new System.Drawing.Point(118, 83);
            this.textBoxWMSLocation.Name = "textBoxWMSLocation";
            this.textBoxWMSLocation.Size = new System.Drawing.Size(231, 21);
            this.textBoxWMSLocation.TabIndex = 20;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(19, 86);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(74, 13);
            this.label18.TabIndex = 19;
            this.label18.Text = "WMS Location";
            // 
            // wizardPageSAPConnection
            // 
            this.wizardPageSAPConnection.Controls.Add(this.comboBoxLanguage);
            this.wizardPageSAPConnection.Controls.Add(this.label14);
            this.wizardPageSAPConnection.Controls.Add(this.textBoxSAPPassword);
            this.wizardPageSAPConnection.Controls.Add(this.label8);
            this.wizardPageSAPConnection.Controls.Add(this.textBoxSAPUsername);
            this.wizardPageSAPConnection.Controls.Add(this.comboBoxSAPCompany);
            this.wizardPageSAPConnection.Controls.Add(this.label10);
            this.wizardPageSAPConnection.Controls.Add(this.label9);
            this.wizardPageSAPConnection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageSAPConnection.IsFinishPage = false;
            this.wizardPageSAPConnection.Location = new System.Drawing.Point(0, 0);
            this.wizardPageSAPConnection.Name = "wizardPageSAPConnection";
            this.wizardPageSAPConnection.Size = new System.Drawing.Size(467, 266);
            this.wizardPageSAPConnection.TabIndex = 3;
            this.wizardPageSAPConnection.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPageSAPConnection_CloseFromNext);
            this.wizardPageSAPConnection.ShowFromBack += new System.EventHandler(this.wizardPageSAPConnection_ShowFromBack);
            this.wizardPageSAPConnection.ShowFromNext += new System.EventHandler(this.wizardPageSAPConnection_ShowFromNext);
            // 
            // comboBoxLanguage
            // 
            this.comboBoxLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLanguage.FormattingEnabled = true;
            this.comboBoxLanguage.Location = new System.Drawing.Point(123, 164);
            this.comboBoxLanguage.Name = "comboBoxLanguage";
            this.comboBoxLanguage.Size = new System.Drawing.Size(243, 21);
            this.comboBoxLanguage.TabIndex = 17;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(19, 167);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(73, 13);
            this.label14.TabIndex = 16;
            this.label14.Text = "SAP language";
            // 
            // textBoxSAPPassword
            // 
            this.textBoxSAPPassword.Location = new System.Drawing.Point(123, 137);
            this.textBoxSAPPassword.Name = "textBoxSAPPassword";
            this.textBoxSAPPassword.Size = new System.Drawing.Size(243, 21);
            this.textBoxSAPPassword.TabIndex = 15;
            this.textBoxSAPPassword.UseSystemPasswordChar = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(19, 86);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(52, 13);
            this.label8.TabIndex = 8;
            this.label8.Text = "Company";
            // 
            // textBoxSAPUsername
            // 
            this.textBoxSAPUsername.Location = new System.Drawing.Point(123, 110);
            this.textBoxSAPUsername.Name = "textBoxSAPUsername";
            this.textBoxSAPUsername.Size = new System.Drawing.Size(243, 21);
            this.textBoxSAPUsername.TabIndex = 14;
            // 
            // comboBoxSAPCompany
            // 
            this.comboBoxSAPCompany.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSAPCompany.FormattingEnabled = true;
            this.comboBoxSAPCompany.Location = new System.Drawing.Point(123, 83);
            this.comboBoxSAPCompany.Name = "comboBoxSAPCompany";
            this.comboBoxSAPCompany.Size = new System.Drawing.Size(243, 21);
            this.comboBoxSAPCompany.TabIndex = 9;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(19, 140);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(75, 13);
            this.label10.TabIndex = 13;
            this.label10.Text = "SAP password";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(19, 113);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(76, 13);
            this.label9.TabIndex = 12;
            this.label9.Text = "SAP username";
            // 
            // wizardPageDatabase
            // 
            this.wizardPageDatabase.Controls.Add(this.textBoxDomainPassword);
            this.wizardPageDatabase.Controls.Add(this.textBoxDomainUserName);
            this.wizardPageDatabase.Controls.Add(this.label16);
            this.wizardPageDatabase.Controls.Add(this.label17);
            this.wizardPageDatabase.Controls.Add(this.label7);
            this.wizardPageDatabase.Controls.Add(this.label3);
            this.wizardPageDatabase.Controls.Add(this.comboBoxDBType);
            this.wizardPageDatabase.Controls.Add(this.label4);
            this.wizardPageDatabase.Controls.Add(this.textBoxSQLPassword);
            this.wizardPageDatabase.Controls.Add(this.label5);
            this.wizardPageDatabase.Controls.Add(this.label6);
            this.wizardPageDatabase.Controls.Add(this.textBoxSQLUsername);
            this.wizardPageDatabase.Controls.Add(this.textBoxDBServer);
            this.wizardPageDatabase.Controls.Add(this.textBoxDBPort);
            this.wizardPageDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageDatabase.IsFinishPage = false;
            this.wizardPageDatabase.Location = new System.Drawing.Point(0, 0);
            this.wizardPageDatabase.Name = "wizardPageDatabase";
            this.wizardPageDatabase.Size = new System.Drawing.Size(467, 266);
            this.wizardPageDatabase.TabIndex = 2;
            this.wizardPageDatabase.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPageDatabase_CloseFromNext);
            this.wizardPageDatabase.ShowFromBack += new System.EventHandler(this.wizardPageDatabase_ShowFromBack);
            this.wizardPageDatabase.ShowFromNext += new System.EventHandler(this.wizardPageDatabase_ShowFromNext);
            // 
            // textBoxDomainPassword
            // 
            this.textBoxDomainPassword.Location = new System.Drawing.Point(219, 239);
            this.textBoxDomainPassword.Name = "textBoxDomainPassword";
            this.textBoxDomainPassword.Size = new System.Drawing.Size(226, 21);
            this.textBoxDomainPassword.TabIndex = 25;
            this.textBoxDomainPassword.UseSystemPasswordChar = true;
            // 
            // textBoxDomainUserName
            // 
            this.textBoxDomainUserName.Location = new System.Drawing.Point(219, 213);
            this.textBoxDomainUserName.Name = "textBoxDomainUserName";
            this.textBoxDomainUserName.Size = new System.Drawing.Size(226, 21);
            this.textBoxDomainUserName.TabIndex = 24;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(19, 242);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(189, 13);
            this.label16.TabIndex = 23;
            this.label16.Text = "Domain password (SAP B1 Cloud only)";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(19, 216);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(193, 13);
            this.label17.TabIndex = 22;
            this.label17.Text = "Domain user name (SAP B1 Cloud only)";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(19, 86);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(78, 13);
            this.label7.TabIndex = 7;
            this.label7.Text = "Database type";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 112);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Database Server";
            // 
            // comboBoxDBType
            // 
            this.comboBoxDBType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDBType.FormattingEnabled = true;
            this.comboBoxDBType.Location = new System.Drawing.Point(219, 83);
            this.comboBoxDBType.Name = "comboBoxDBType";
            this.comboBoxDBType.Size = new System.Drawing.Size(226, 21);
            this.comboBoxDBType.TabIndex = 8;
            this.comboBoxDBType.SelectedIndexChanged += new System.EventHandler(this.comboBoxDBType_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(19, 138);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(76, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "Database Port";
            // 
            // textBoxSQLPassword
            // 
            this.textBoxSQLPassword.Location = new System.Drawing.Point(219, 187);
            this.textBoxSQLPassword.Name = "textBoxSQLPassword";
            this.textBoxSQLPassword.Size = new System.Drawing.Size(226, 21);
            this.textBoxSQLPassword.TabIndex = 12;
            this.textBoxSQLPassword.UseSystemPasswordChar = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(19, 164);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(76, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "SQL username";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(19, 190);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(75, 13);
            this.label6.TabIndex = 3;
            this.label6.Text = "SQL password";
            // 
            // textBoxSQLUsername
            // 
            this.textBoxSQLUsername.Location = new System.Drawing.Point(219, 161);
            this.textBoxSQLUsername.Name = "textBoxSQLUsername";
            this.textBoxSQLUsername.Size = new System.Drawing.Size(226, 21);
            this.textBoxSQLUsername.TabIndex = 11;
            // 
            // textBoxDBServer
            // 
            this.textBoxDBServer.Location = new System.Drawing.Point(219, 109);
            this.textBoxDBServer.Name = "textBoxDBServer";
            this.textBoxDBServer.Size = new System.Drawing.Size(226, 21);
            this.textBoxDBServer.TabIndex = 9;
            // 
            // textBoxDBPort
            // 
            this.textBoxDBPort.Location = new System.Drawing.Point(219, 135);
            this.textBoxDBPort.Name = "textBoxDBPort";
            this.textBoxDBPort.Size = new System.Drawing.Size(226, 21);
            this.textBoxDBPort.TabIndex = 10;
            // 
            // wizardPageAdminPage
            // 
            this.wizardPageAdminPage.Controls.Add(this.textBoxAdminPage);
            this.wizardPageAdminPage.Controls.Add(this.label15);
            this.wizardPageAdminPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageAdminPage.IsFinishPage = false;
            this.wizardPageAdminPage.Location = new System.Drawing.Point(0, 0);
            this.wizardPageAdminPage.Name = "wizardPageAdminPage";
            this.wizardPageAdminPage.Size = new System.Drawing.Size(467, 266);
            this.wizardPageAdminPage.TabIndex = 1;
            this.wizardPageAdminPage.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPageAdminPage_CloseFromNext);
            this.wizardPageAdminPage.ShowFromBack += new System.EventHandler(this.wizardPageAdminPage_ShowFromBack);
            this.wizardPageAdminPage.ShowFromNext += new System.EventHandler(this.wizardPageAdminPage_ShowFromNext);
            // 
            // textBoxAdminPage
            // 
            this.textBoxAdminPage.Location = new System.Drawing.Point(125, 83);
            this.textBoxAdminPage.Name = "textBoxAdminPage";
            this.textBoxAdminPage.Size = new System.Drawing.Size(184, 21);
            this.textBoxAdminPage.TabIndex = 18;
            this.textBoxAdminPage.UseSystemPasswordChar = true;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(19, 86);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(78, 13);
            this.label15.TabIndex = 17;
            this.label15.Text = "Web password";
            // 
            // wizardPageService
            // 
            this.wizardPageService.Controls.Add(this.buttonGetUsers);
            this.wizardPageService.Controls.Add(this.chkExitOnModuleStartError);
            this.wizardPageService.Controls.Add(this.lblExitOnModuleStartError);
            this.wizardPageService.Controls.Add(this.comboBoxStartMode);
            this.wizardPageService.Controls.Add(this.label13);
            this.wizardPageService.Controls.Add(this.textBoxServiceState);
            this.wizardPageService.Controls.Add(this.label12);
            this.wizardPageService.Controls.Add(this.textBoxPassword);
            this.wizardPageService.Controls.Add(this.label11);
            this.wizardPageService.Controls.Add(this.textBoxPort);
            this.wizardPageService.Controls.Add(this.label1);
            this.wizardPageService.Controls.Add(this.label2);
            this.wizardPageService.Controls.Add(this.comboBoxServiceUser);
            this.wizardPageService.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageService.IsFinishPage = false;
            this.wizardPageService.Location = new System.Drawing.Point(0, 0);
            this.wizardPageService.Name = "wizardPageService";
            this.wizardPageService.Size = new System.Drawing.Size(467, 266);
            this.wizardPageService.TabIndex = 0;
            this.wizardPageService.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPageService_CloseFromNext);
            this.wizardPageService.ShowFromBack += new System.EventHandler(this.wizardPageService_ShowFromBack);
            this.wizardPageService.ShowFromNext += new System.EventHandler(this.wizardPageService_ShowFromNext);
            // 
            // buttonGetUsers
            // 
            this.buttonGetUsers.Location = new System.Drawing.Point(376, 81);
            this.buttonGetUsers.Name = "buttonGetUsers";
            this.buttonGetUsers.Size = new System.Drawing.Size(75, 23);
            this.buttonGetUsers.TabIndex = 14;
            this.buttonGetUsers.Text = "Get Users";
            this.buttonGetUsers.UseVisualStyleBackColor = true;
            this.buttonGetUsers.Click += new System.EventHandler(this.buttonGetUsers_Click);
            // 
            // chkExitOnModuleStartError
            // 
            this.chkExitOnModuleStartError.AutoSize = true;
            this.chkExitOnModuleStartError.Location = new System.Drawing.Point(179, 222);
            this.chkExitOnModuleStartError.Name = "chkExitOnModuleStartError";
            this.chkExitOnModuleStartError.Size = new System.Drawing.Size(15, 14);
            this.chkExitOnModuleStartError.TabIndex = 13;
            this.chkExitOnModuleStartError.UseVisualStyleBackColor = true;
            // 
            // lblExitOnModuleStartError
            // 
            this.lblExitOnModuleStartError.AutoSize = true;
            this.lblExitOnModuleStartError.Location = new System.Drawing.Point(19, 222);
            this.lblExitOnModuleStartError.Name = "lblExitOnModuleStartError";
            this.lblExitOnModuleStartError.Size = new System.Drawing.Size(151, 13);
            this.lblExitOnModuleStartError.TabIndex = 12;
            this.lblExitOnModuleStartError.Text = "Exit if any module loading fails";
            // 
            // comboBoxStartMode
            // 
            this.comboBoxStartMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStartMode.FormattingEnabled = true;
            this.comboBoxStartMode.Location = new System.Drawing.Point(179, 192);
            this.comboBoxStartMode.Name = "comboBoxStartMode";
            this.comboBoxStartMode.Size = new System.Drawing.Size(191, 21);
            this.comboBoxStartMode.TabIndex = 11;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(19, 196);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(60, 13);
            this.label13.TabIndex = 10;
            this.label13.Text = "Start mode";
            // 
            // textBoxServiceState
            // 
            this.textBoxServiceState.Location = new System.Drawing.Point(179, 165);
            this.textBoxServiceState.Name = "textBoxServiceState";
            this.textBoxServiceState.ReadOnly = true;
            this.textBoxServiceState.Size = new System.Drawing.Size(191, 21);
            this.textBoxServiceState.TabIndex = 9;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(19, 169);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(70, 13);
            this.label12.TabIndex = 8;
            this.label12.Text = "Service state";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(179, 110);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(191, 21);
            this.textBoxPassword.TabIndex = 7;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(19, 113);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(94, 13);
            this.label11.TabIndex = 6;
            this.label11.Text = "Password for user";
            // 
            // textBoxPort
            // 
            this.textBoxPort.Location = new System.Drawing.Point(179, 138);
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new System.Drawing.Size(191, 21);
            this.textBoxPort.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 86);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Service run as user";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 142);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Service port";
            // 
            // comboBoxServiceUser
            // 
            this.comboBoxServiceUser.FormattingEnabled = true;
            this.comboBoxServiceUser.Location = new System.Drawing.Point(179, 83);
            this.comboBoxServiceUser.Name = "comboBoxServiceUser";
            this.comboBoxServiceUser.Size = new System.Drawing.Size(191, 21);
            this.comboBoxServiceUser.TabIndex = 4;
            // 
            // wizardPageSummary
            // 
            this.wizardPageSummary.Controls.Add(this.textBoxSummary);
            this.wizardPageSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageSummary.IsFinishPage = false;
            this.wizardPageSummary.Location = new System.Drawing.Point(0, 0);
            this.wizardPageSummary.Name = "wizardPageSummary";
            this.wizardPageSummary.Size = new System.Drawing.Size(467, 266);
            this.wizardPageSummary.TabIndex = 4;
            this.wizardPageSummary.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wizardPageSummary_CloseFromNext);
            this.wizardPageSummary.ShowFromNext += new System.EventHandler(this.wizardPageSummary_ShowFromNext);
            // 
            // textBoxSummary
            // 
            this.textBoxSummary.Location = new System.Drawing.Point(12, 78);
            this.textBoxSummary.Multiline = true;
            this.textBoxSummary.Name = "textBoxSummary";
            this.textBoxSummary.ReadOnly = true;
            this.textBoxSummary.Size = new System.Drawing.Size(443, 170);
            this.textBoxSummary.TabIndex = 0;
            // 
            // header1
            // 
            this.header1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.header1.BackColor = System.Drawing.SystemColors.Control;
            this.header1.CausesValidation = false;
            this.header1.Description = "Description";
            this.header1.Image = ((System.Drawing.Image)(resources.GetObject("header1.Image")));
            this.header1.Location = new System.Drawing.Point(0, 3);
            this.header1.Name = "header1";
            this.header1.Size = new System.Drawing.Size(464, 69);
            this.header1.TabIndex = 6;
            this.header1.Title = "Title";
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // 
            // SBConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(467, 314);
            this.Controls.Add(this.header1);
            this.Controls.Add(this.wizard1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SBConfigForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Fensanix Service Broker Config";
            this.wizard1.ResumeLayout(false);
            this.wizardPageWMSLocation.ResumeLayout(false);
            this.wizardPageWMSLocation.PerformLayout();
            this.wizardPageSAPConnection.ResumeLayout(false);
            this.wizardPageSAPConnection.PerformLayout();
            this.wizardPageDatabase.ResumeLayout(false);
            this.wizardPageDatabase.PerformLayout();
            this.wizardPageAdminPage.ResumeLayout(false);
            this.wizardPageAdminPage.PerformLayout();
            this.wizardPageService.ResumeLayout(false);
            this.wizardPageService.PerformLayout();
            this.wizardPageSummary.ResumeLayout(false);
            this.wizardPageSummary.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The first entry is the default language.
        /// </summary>
        protected static string[] LANGUAGES = new string[] { "ln_English",  "ln_English_Gb","ln_German","ln_Hungarian","ln_French","ln_Dutch","ln_Spanish_La","ln_Italian","ln_Portuguese_Br","ln_Portuguese","ln_Russian","ln_Japanese_Jp","ln_TrdtnlChinese_Hk","ln_Polish" };

        /// <summary>
        /// Marks errors meant for the user, so HandleException shows the message without a stack
        /// trace.
        /// </summary>
        public class UserException : Exception
        {
            public UserException(string message) : base(message) { }
        }

        /// <summary>
        /// Order matters. Handlers are registered first so failures in LoadSettings are shown.
        /// LoadSettings must run before ShowMainPage, which reads myOldServiceEntry. ShowMainPage
        /// then overwrites the port and user defaults set by Page1Init with the service's actual
        /// values.
        /// </summary>
        public SBConfigForm()
        {
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // The configuration definition is registered before LoadSettings creates the first
            // configuration manager in this form.
            BrokerConfiguration.RegisterConfigurationDefinition();            
            LoadSettings();
            // Created empty here and filled only when the database page closes successfully.
            myDBConfData = new DBConfData();
            InitializeComponent();

            Page1Init();
            Page2Init();
            ShowMainPage();
            // RunInWait sets TopMost again after each wait dialog closes.
            TopMost = true;
        }

        /// <summary>
        /// Loads, edits and saves the configuration immediately, so the new port is on disk before
        /// the summary page. If no PORT parameter exists, nothing changes.
        /// </summary>
        private void ChangeServicePort(int newPort)
        {
            // Works on a configuration loaded separately from myOldServiceEntry, so the baseline
            // entry in memory keeps the old port.
            var confMgr = new BxServiceLib.Configuration.BxServiceConfigurationManager();
            confMgr.Load();
            var serviceEntry = confMgr.GetConfigurationForService("BXServiceBroker");
            // The name match is exact and case-sensitive. For newPort 50300, every parameter named
            // PORT becomes the text "50300".
            foreach (var param in serviceEntry.Parameters)
                if (param.Name == "PORT")
                    param.Value = newPort.ToString();
            confMgr.Save();
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", so the value is lower-cased to "true" or "false".
        /// </summary>
        private void ChangeServiceExitIfAnyModuleLoadingFails(bool newVal)
        {
            // Follows the same load, edit and save pattern as ChangeServicePort, for the
            // EXITIFANYMODULELOADINGFAILS parameter.
            var confMgr = new BxServiceLib.Configuration.BxServiceConfigurationManager();
            confMgr.Load();
            var serviceEntry = confMgr.GetConfigurationForService("BXServiceBroker");
            foreach (var param in serviceEntry.Parameters)
                if (param.Name == "EXITIFANYMODULELOADINGFAILS")
                    param.Value = newVal.ToString().ToLower();
            confMgr.Save();
        }

        /// <summary>
        /// myDatabaseEntry starts empty, so the database and company pages open with their
        /// defaults. The old service entry supplies the Windows service name and the baseline port.
        /// </summary>
        public void LoadSettings()
        {
            myDatabaseEntry = new DatabaseEntry();           

            BxServiceConfigurationManager cmgr = new BxServiceConfigurationManager();
            cmgr.Load();
            // GetConfigurationForService is looked up by the fixed name BXServiceBroker. The same
            // name is used by ChangeServicePort and SaveSettings.
            myOldServiceEntry = cmgr.GetConfigurationForService("BXServiceBroker");
        }

        /// <summary>
        /// Writes the wizard's results to a freshly loaded configuration with one Save.
        /// ChangeServiceExitIfAnyModuleLoadingFails runs after that Save, so it loads the file just
        /// written and adds its change on top. Called from wizardPageSummary_CloseFromNext before
        /// the restart.
        /// </summary>
        public void SaveSettings()
        {
            DatabaseEntry newDB = myDatabaseEntry;
            newDB.Active = true;
            BxServiceConfigurationManager cmgr = new BxServiceConfigurationManager();
            cmgr.Load();

            // Entries are matched by DatabaseName. The wizard's entry replaces the old one whole,
            // not field by field, so there is never more than one entry per database.
            var existingDB = cmgr.DatabaseConfig.Databases.FirstOrDefault(x => x.DatabaseName == newDB.DatabaseName);
            if (existingDB != null) cmgr.DatabaseConfig.Databases.Remove(existingDB);
            cmgr.DatabaseConfig.Databases.Add(newDB);

            var oldConfEntry = cmgr.GetConfigurationForService("BXServiceBroker");
            // Adds the name only if it is absent, so repeated runs do not add duplicates to the
            // service's database list.
            if (!oldConfEntry.Databases.Contains(newDB.DatabaseName)) oldConfEntry.Databases.Add(newDB.DatabaseName);

            // The checkbox value is stored on BrokerConfiguration.Me and read back at the end of
            // this method, when it is written as the service parameter.
            BrokerConfiguration.Me.ExitIfAnyModuleLoadingFails = chkExitOnModuleStartError.Checked;

            // The global database settings are overwritten with the connection just tested, so
            // they always match the last database saved.
            GlobalDBConfigEntry globalDB = cmgr.ServiceConfig.GlobalDBConfig;
            globalDB.Server = newDB.Server;
            globalDB.Port = newDB.Port;
            globalDB.SQLVersion = newDB.SQLVersion;
            globalDB.SQLUser = newDB.SQLUser;
            globalDB.SQLPassword = newDB.SQLPassword;
            globalDB.Language = newDB.Language;

            // The admin password is replaced only when one was entered; otherwise the stored value
            // is left as it is.
            if (!String.IsNullOrEmpty(myWebPassword))
            {
                string storedPassword = myWebPassword;
                if (DateTime.Compare(DateTime.Today, new DateTime(2016, 2, 1)) > 0)
                    storedPassword = "*ENC*" + BxLibCore.TXStringEncoder.Encode(storedPassword);
                // Any existing ADMINPWD parameter is removed before the new one is added, so
                // exactly one remains.
                cmgr.ServiceConfig.GlobalParameters = cmgr.ServiceConfig.GlobalParameters.Where(p => p.Name != ADMIN_PASSWORD).ToList();
                cmgr.ServiceConfig.GlobalParameters.Add(new ParameterEntry() { Name = ADMIN_PASSWORD, ValueType = ConfValueTypes.PASSWORD, Description = "Password for admin page", Value = storedPassword });
            }

            // A skipped WMS page keeps the stored location.
            oldConfEntry.Parameters.Where(p=>p.Name=="CONFENTRYWMSINSTALLATIONLOCATION").First().Value = myWMSLocation ?? oldConfEntry.GetParameter("CONFENTRYWMSINSTALLATIONLOCATION");

            // Nothing is written before this call. A failure earlier in the method leaves the
            // configuration file unchanged.
            cmgr.Save();
            // Called after cmgr.Save so that its own load sees the database, password and WMS
            // changes just saved.
            ChangeServiceExitIfAnyModuleLoadingFails(BrokerConfiguration.Me.ExitIfAnyModuleLoadingFails);
        }

        /// <summary>
        /// UserException shows only its message; any other exception shows its full text, including
        /// the stack trace.
        /// </summary>
        public static void HandleException(Exception e)
        {
            if (e is UserException)
                MessageBox.Show(e.Message);
            else
                MessageBox.Show(e.ToString());
        }

        /// <summary>
        /// Unhandled exceptions on any thread end up here. The object is cast to Exception and
        /// shown through HandleException.
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            HandleException((Exception)e.ExceptionObject);
        }

        /// <summary>
        /// Exceptions raised on the window's thread and not caught by a handler are shown through
        /// HandleException.
        /// </summary>
        void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        /// <summary>
        /// Placeholder values; ShowMainPage replaces them from the service configuration.
        /// </summary>
        protected void Page1Init()
        {
            comboBoxServiceUser.Text = "LocalSystem";
            textBoxPort.Text = "50231";            
        }

        /// <summary>
        /// The item text becomes DatabaseType and SQLVersion. wizardPageDatabase_ShowFromNext
        /// reselects by that same string, so a saved value must match an item exactly.
        /// </summary>
        protected void Page2Init()
        {                        
            // The order of these items is the order of the drop-down list. HANADB is matched by
            // its exact text in comboBoxDBType_SelectedIndexChanged.
            comboBoxDBType.Items.Add("MSSQL 2005");
            comboBoxDBType.Items.Add("MSSQL 2008");
            comboBoxDBType.Items.Add("MSSQL 2012");
            comboBoxDBType.Items.Add("MSSQL 2014");
            comboBoxDBType.Items.Add("MSSQL 2016");
            comboBoxDBType.Items.Add("MSSQL 2017");
            comboBoxDBType.Items.Add("MSSQL 2019");
            comboBoxDBType.Items.Add("MSSQL 2022");
            comboBoxDBType.Items.Add("HANADB");
            // These are the SQL Server defaults; HANADB replaces them in
            // comboBoxDBType_SelectedIndexChanged.
            textBoxDBPort.Text = "1433";
            textBoxSQLUsername.Text = "sa";
        }

        /// <summary>
        /// Runs on the window's thread through Invoke from the database page's connection test,
        /// after myDBConfData has been filled. The domain credentials are read directly from the
        /// database page boxes.
        /// </summary>
        public void Page3Init()
        {
            // If no companies are returned, the previous list is kept. The user name is still
            // reset to "manager" and is overwritten later if a saved one exists.
            var companies = ConfTests.QueryAvailableDatabases(myDBConfData, textBoxDomainUserName.Text, textBoxDomainPassword.Text);
            if (companies == null || companies.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("Cannot get company list from SAP");
            }
            else
            {
                comboBoxSAPCompany.Items.Clear();
                foreach (var company in companies)
                {                    
                    comboBoxSAPCompany.Items.Add(company);
                }
            }
            textBoxSAPUsername.Text = "manager";
        }

        /// <summary>
        /// Shows the wait dialog modally while the worker runs. An exception raised in the worker
        /// is rethrown here on the calling thread, so the caller's catch handles it like a local
        /// error.
        /// </summary>
        public void RunInWait(string waitText, Action<System.ComponentModel.BackgroundWorker> workerAction)
        {
            // The using block disposes the wait form even when the worker's exception is rethrown.
            using (WaitForm f = new WaitForm(this))
            {
                f.SetText(waitText);
                f.SetWorkerAction(workerAction);
                f.ShowDialog();
                if (f.ErrorException != null) throw f.ErrorException;
            }

            // Reached only when the worker succeeded, because the throw above leaves the method
            // first.
            TopMost = true;                        
        }        

        #region Page Actions
        /// <summary>
        /// Each setting is compared with the baseline captured in ShowMainPage, and the service
        /// restarts only if something was changed. Entering a password alone is enough to re-apply
        /// the service user.
        /// </summary>
        private void wizardPageService_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            try
            {
                bool restartNeeded = false;
                // The user is compared as text against the baseline captured when the page was
                // shown. An unchanged user with an empty password skips ChangeServiceUser.
                if (myOldUser != comboBoxServiceUser.Text || !string.IsNullOrEmpty(textBoxPassword.Text))
                {
                    var newServiceUser = comboBoxServiceUser.Text;
                    var newPassword = textBoxPassword.Text;

                    // The password is passed exactly as typed, which may be empty when only the
                    // user name changed.
                    WindowsServiceUtil.ChangeServiceUser(myOldServiceEntry.WindowsServiceName, newServiceUser, newPassword);
                    restartNeeded = true;
                }

                // The port is compared as text, so "050231" differs from a stored 50231 and still
                // rewrites the port and triggers a restart. A non-numeric entry makes Int32.Parse
                // throw, and the catch below keeps the wizard on this page.
                if (myOldPort.ToString() != textBoxPort.Text)
                {
                    ChangeServicePort(Int32.Parse(textBoxPort.Text));
                    restartNeeded = true;                    
                }


                // The start mode is compared as text. Selecting the same item again counts as
                // unchanged.
                if (myOldStartMode != comboBoxStartMode.Text)
                {
                    WindowsServiceUtil.ChangeServiceStartMode(myOldServiceEntry.WindowsServiceName, comboBoxStartMode.Text);
                    restartNeeded = true;
                }


                // Failure actions are set when the check reports them missing, even if nothing
                // else changed.
                if (!WindowsServiceUtil.CheckServiceFailureActions(myOldServiceEntry.WindowsServiceName))
                {
                    WindowsServiceUtil.ChangeFailureRestart(myOldServiceEntry.WindowsServiceName, 60);
                    restartNeeded = true;
                }                
                

                // A single restart covers all the changes above. The worker wraps any failure in
                // UserException, so the user sees only its message.
                if (restartNeeded)
                    RunInWait("Restarting service", (bw) =>
                    {                        
                        try
                        {
                            WindowsServiceUtil.RestartService(myOldServiceEntry.WindowsServiceName, true);
                        }
                        catch (Exception ex)
                        {
                            throw new UserException(ex.Message);
                        }
                    });
            }
            catch (Exception ex)
            {
                HandleException(ex);
                // Setting e.Page back to this page keeps the wizard here instead of advancing.
                e.Page = wizardPageService;
                return;
            }
        }

        /// <summary>
        /// All fields are checked before anything is copied to myDBConfData, so a failed check
        /// leaves the previous values intact.
        /// </summary>
        private void wizardPageDatabase_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            try
            {
                int port = 0;
                // For "1433" the port is 1433. For "14a3" the user is told the port must be a
                // number. The text is parsed again below, which cannot fail once this check has
                // passed.
                if (!int.TryParse(textBoxDBPort.Text, out port)) throw new UserException("Port must be a number");
                // A DropDownList has no selection until the user picks an item, unless a saved
                // value was restored when the page was shown.
                if (comboBoxDBType.SelectedItem == null) throw new UserException("Please select database type");
                if (string.IsNullOrEmpty(textBoxDBServer.Text)) throw new UserException("Please enter database server name (and instance)");
                if (string.IsNullOrEmpty(textBoxSQLUsername.Text)) throw new UserException("Please enter database username");
                // Only the exact text "(local)" is rejected.
                if (textBoxDBServer.Text == "(local)")
                {
                    throw new UserException("Server name = (local) will not work for SAP, please input server name");
                }
                

                myDBConfData.DatabaseType = comboBoxDBType.SelectedItem.ToString();
                myDBConfData.DatabasePort = Int32.Parse(textBoxDBPort.Text);
                myDBConfData.DatabaseServer = textBoxDBServer.Text;
                myDBConfData.DatabaseUsername = textBoxSQLUsername.Text;
                myDBConfData.DatabasePassword = textBoxSQLPassword.Text;
                
                // The connection test runs in the wait dialog's worker. A failed test throws
                // UserException, which RunInWait rethrows into the catch below, so the wizard
                // stays on this page.
                RunInWait("Testing database connection",(bw) => {
                    string detailedError;
                    if (!ConfTests.TestDBConnection(myDBConfData, out detailedError))
                    {
                        throw new UserException(string.Format("Cannot connect to database, Server={0} Port={1} User={2}", myDBConfData.DatabaseServer, myDBConfData.DatabasePort, myDBConfData.DatabaseUsername));
                    }
                    else
                    {
                        // The company list is loaded only after the connection test succeeds, on
                        // the window's thread, since it fills the window's controls.
                        Invoke(new Action(Page3Init));
                    }
                
                });


            }
            catch (Exception ex)
            {
                HandleException(ex);
                e.Page = wizardPageDatabase;
                return;
            }            
        }

        private void wizardPageSAPConnection_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            try
            {                
                // The selection is null when Page3Init found no companies and left the list empty,
                // so the user cannot continue without a company.
                if (comboBoxSAPCompany.SelectedItem == null) throw new UserException("Please select company");
                if (string.IsNullOrEmpty(textBoxSAPUsername.Text)) throw new UserException("Please enter SAP username");

                // The entry is rebuilt on every pass. Items come from QueryAvailableDatabases and
                // are cast to SAPCompanyEntry to get the database name.
                myDatabaseEntry = new DatabaseEntry() { DatabaseName = ((SAPCompanyEntry)comboBoxSAPCompany.SelectedItem).DBName, SAPUsername = textBoxSAPUsername.Text, SAPPassword = textBoxSAPPassword.Text,
                                                       SQLUser = myDBConfData.DatabaseUsername, SQLPassword = myDBConfData.DatabasePassword, SQLVersion = myDBConfData.DatabaseType,
                                                        Server = myDBConfData.DatabaseServer, Port = myDBConfData.DatabasePort, Language = comboBoxLanguage.Text };

                // The test uses the entry just built. If it fails, myDatabaseEntry keeps the new
                // values even though the wizard stays on this page.
                RunInWait("Testing company connection", (bw) =>
                {
                    if (!ConfTests.TestSAPConnection(myDatabaseEntry))
                    {
                        throw new UserException(string.Format("Cannot connect to SAP Company database, Server={0} Port={1} User={2} SAPCompany={3} SAPUser={4}", myDBConfData.DatabaseServer, myDBConfData.DatabasePort, myDBConfData.DatabaseUsername, myDatabaseEntry.DatabaseName, myDatabaseEntry.SAPUsername));
                    }
                });

            }
            catch (Exception ex)
            {
                HandleException(ex);
                e.Page = wizardPageSAPConnection;
                return;
            }
        }
       
        /// <summary>
        /// Answering No cancels the close. Yes ends the process with exit code 0.
        /// </summary>
        private void wizard1_CloseFromCancel(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MessageBox.Show(this, "Are you sure you want to close this?", "Wizard Cancelled", MessageBoxButtons.YesNo) == DialogResult.No)
            {
                e.Cancel = true;
            }
            else
                Program.ExitApplication(0);
        }

        private void wizardPageSummary_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            // Settings are written before the restart. If the restart fails, the configuration
            // file is already saved and the wizard stays on the summary page.
            SaveSettings();

            try
            {
                // Any restart failure is wrapped in UserException below, so only its message is
                // shown.
                RunInWait("Saving and restarting service", (bw) =>
                {
                    WindowsServiceUtil.RestartService(myOldServiceEntry.WindowsServiceName, true);
                });
            }
            catch (Exception ex)
            {
                HandleException(new UserException(ex.Message));
                e.Page = wizardPageSummary;
                return;
            }

            // Service restarted and config changed -> we can close
            Program.ExitApplication(0);
        }

        #endregion

        #region Page Shows
        /// <summary>
        /// For Server S1, DatabaseName DB1, SQLUser sa and SAPUsername manager, the rows read
        /// "Server: S1", "SQL user: sa", "Database: DB1" and "SAP user: manager", followed by the
        /// WMS location.
        /// </summary>
        private void wizardPageSummary_ShowFromNext(object sender, EventArgs e)
        {
            header1.Title = SUMMARY_TITLE;
            header1.Description = SUMMARY_DESCRIPTION;
            // The placeholders are out of argument order: {2} (SQLUser) is shown second and {1}
            // (DatabaseName) third. Keep the argument list and indexes in step when editing.
            string summary = string.Format("Server: {0}\r\nSQL user: {2}\r\nDatabase: {1}\r\nSAP user: {3}\r\nWMS location: {4}"
                , myDatabaseEntry.Server, myDatabaseEntry.DatabaseName, myDatabaseEntry.SQLUser, myDatabaseEntry.SAPUsername, myWMSLocation);
            textBoxSummary.Text = summary;
        }

        /// <summary>
        /// Restores the database fields from myDatabaseEntry when it holds values. Fields whose
        /// saved value is empty or zero keep what the page already shows.
        /// </summary>
        private void wizardPageDatabase_ShowFromNext(object sender, EventArgs e)
        {
            try
            {
                header1.Title = DB_CONNECTION_TITLE;
                header1.Description = DB_CONNECTION_DESCRIPTION;
                // myDatabaseEntry is filled only when the company page is closed. Before that its
                // fields are empty and the page defaults stay; after going back, the entered
                // values are restored.
                if (!string.IsNullOrEmpty(myDatabaseEntry.SQLVersion)) comboBoxDBType.SelectedItem = myDatabaseEntry.SQLVersion;
                if (!string.IsNullOrEmpty(myDatabaseEntry.Server)) textBoxDBServer.Text = myDatabaseEntry.Server;
                if (myDatabaseEntry.Port  > 0) textBoxDBPort.Text = myDatabaseEntry.Port.ToString();
                if (!string.IsNullOrEmpty(myDatabaseEntry.SQLUser)) textBoxSQLUsername.Text = myDatabaseEntry.SQLUser;
                
            }
            catch { };
        }

        /// <summary>
        /// Reloads every service field and baseline from the service, so any edits on this page
        /// that were not applied are discarded.
        /// </summary>
        private void wizardPageService_ShowFromNext(object sender, EventArgs e)
        {
            ShowMainPage();            
        }

        /// <summary>
        /// Captures the baselines (myOldPort, myOldUser, myOldStartMode) that
        /// wizardPageService_CloseFromNext compares against. A missing PORT falls back to 50231,
        /// and a missing exit flag falls back to true.
        /// </summary>
        private void ShowMainPage()
        {
            try
            {
                header1.Title = SERVICE_TITLE;
                header1.Description = SERVICE_DESCRIPTION;

                // With no PORT parameter the baseline is 50231. A stored PORT of 50300 gives the
                // baseline 50300 and the text "50300" in the box.
                myOldPort = myOldServiceEntry.GetParameterInt("PORT", 50231);
                textBoxPort.Text = myOldPort.ToString();

                chkExitOnModuleStartError.Checked = myOldServiceEntry.GetParameterBool("EXITIFANYMODULELOADINGFAILS", true);

                string startMode;
                // Reads the current account and start mode from the Windows service itself, not
                // from the configuration file.
                WindowsServiceUtil.GetServicesData(myOldServiceEntry.WindowsServiceName, out myStartUsername, out startMode);
                // The user list holds only the current service account until Get Users is pressed.
                comboBoxServiceUser.Items.Clear();
                comboBoxServiceUser.Items.Add(myStartUsername);
                comboBoxServiceUser.Text = myStartUsername;

                comboBoxStartMode.Items.Clear();
                comboBoxStartMode.Items.AddRange(new object[] { "Auto", "Manual" });
                // comboBoxStartMode is a DropDownList, so setting Text only selects an existing
                // item. A start mode other than Auto or Manual is added first so it can be shown
                // and kept.
                if (!comboBoxStartMode.Items.Contains(startMode))
                    comboBoxStartMode.Items.Add(startMode);
                comboBoxStartMode.Text = startMode;
                myOldStartMode = startMode;


                // The baseline is the account the service actually runs as, so leaving the box
                // unchanged does not re-apply the user.
                myOldUser = myStartUsername;

                // GetServiceState returns a nullable value, and its text is shown only when it has
                // one.
                var status = WindowsServiceUtil.GetServiceState(myOldServiceEntry.WindowsServiceName);
                // The box is left empty when the state has no value.
                textBoxServiceState.Text = status.HasValue ? status.ToString() : "";
            }
            catch (Exception ex) { HandleException(ex); };
        }

        /// <summary>
        /// Runs after Page3Init has refilled the company list, so the earlier choice is restored
        /// from myDatabaseEntry rather than kept by the control.
        /// </summary>
        private void wizardPageSAPConnection_ShowFromNext(object sender, EventArgs e)
        {
            try
            {
                header1.Title = SAP_CONNECTION_TITLE;
                header1.Description = SAP_CONNECTION_DESCRIPTION;
                if (!string.IsNullOrEmpty(myDatabaseEntry.DatabaseName))
                {
                    // After the company list is reloaded, the company previously chosen is
                    // reselected by DBName.
                    foreach (SAPCompanyEntry item in comboBoxSAPCompany.Items)
                    {
                        if (item.DBName == myDatabaseEntry.DatabaseName)
                        {
                            comboBoxSAPCompany.SelectedItem = item;
                            break;
                        }
                    }
                }
                // An empty language defaults to the first LANGUAGES entry. A saved language not in
                // the list is appended so the DropDownList can select it.
                if (string.IsNullOrEmpty(myDatabaseEntry.Language)) myDatabaseEntry.Language = LANGUAGES[0];

                // The language list is rebuilt each time the page is shown, so an extra saved
                // language added earlier is not duplicated.
                comboBoxLanguage.Items.Clear();
                comboBoxLanguage.Items.AddRange(LANGUAGES);                
                if (!string.IsNullOrEmpty(myDatabaseEntry.Language))
                {
                    if (!comboBoxLanguage.Items.Contains(myDatabaseEntry.Language))
                        comboBoxLanguage.Items.Add(myDatabaseEntry.Language);

                }
                // Shows the saved or default language. The company page's close handler then reads
                // it back from comboBoxLanguage.Text.
                comboBoxLanguage.Text = myDatabaseEntry.Language;
                if (!string.IsNullOrEmpty(myDatabaseEntry.SAPUsername)) textBoxSAPUsername.Text = myDatabaseEntry.SAPUsername;

            }
            catch { };

        }
        #endregion

        #region control events
        private void comboBoxDBType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only switching to HANADB changes the port and user. Switching back keeps 30015 and
            // SYSTEM until they are edited.
            if (comboBoxDBType.SelectedItem != null && comboBoxDBType.SelectedItem.ToString() == "HANADB")
            {
                textBoxDBPort.Text = "30015";
                textBoxSQLUsername.Text = "SYSTEM";
            }
        }
        #endregion
        #region Page Shows
        /// <summary>
        /// Only the header changes. The password box keeps whatever was typed before.
        /// </summary>
        private void wizardPageAdminPage_ShowFromNext(object sender, EventArgs e)
        {
            try
            {
                header1.Title = ADMIN_PAGE_TITLE;
                header1.Description = ADMIN_PAGE_DESCRIPTION;                
            }
            catch { };
        }

        /// <summary>
        /// Going back does not restore fields from myDatabaseEntry. The controls still show what
        /// the user left there.
        /// </summary>
        private void wizardPageDatabase_ShowFromBack(object sender, EventArgs e)
        {
            try
            {
                header1.Title = DB_CONNECTION_TITLE;
                header1.Description = DB_CONNECTION_DESCRIPTION;
            }
            catch { };
        }

        /// <summary>
        /// Unlike ShowFromNext, this does not reload from the service, so edits made before moving
        /// on stay visible.
        /// </summary>
        private void wizardPageService_ShowFromBack(object sender, EventArgs e)
        {
            try
            {
                header1.Title = SERVICE_TITLE;
                header1.Description = SERVICE_DESCRIPTION;
            }
            catch { };
        }

        /// <summary>
        /// Only the header is reset. The password box keeps its text.
        /// </summary>
        private void wizardPageAdminPage_ShowFromBack(object sender, EventArgs e)
        {
            try
            {
                header1.Title = ADMIN_PAGE_TITLE;
                header1.Description = ADMIN_PAGE_DESCRIPTION;
            }
            catch { };
        }

        /// <summary>
        /// Only the header is reset. The company list and selection are not rebuilt here.
        /// </summary>
        private void wizardPageSAPConnection_ShowFromBack(object sender, EventArgs e)
        {
            try
            {
                header1.Title = SAP_CONNECTION_TITLE;
                header1.Description = SAP_CONNECTION_DESCRIPTION;
            }
            catch { };
        }
        #endregion

        #region page events, validations
        /// <summary>
        /// Stores the password only in memory. It reaches the configuration when SaveSettings runs
        /// on the summary page.
        /// </summary>
        private void wizardPageAdminPage_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {            
            try
            {                
                // An empty password blocks the page, so myWebPassword is set before the summary is
                // reached.
                if (string.IsNullOrEmpty(textBoxAdminPage.Text)) throw new UserException("Please enter a password");
                myWebPassword = textBoxAdminPage.Text;                
            }
            catch (Exception ex)
            {
                HandleException(ex);
                e.Page = wizardPageAdminPage;
                return;
            }
        }
        #endregion

        /// <summary>
        /// Replaces the single-entry list built by ShowMainPage with the enumerated Windows users.
        /// </summary>
        private void buttonGetUsers_Click(object sender, EventArgs e)
        {

            // The wait cursor shows while the user list is enumerated on the window's thread.
            Cursor.Current = Cursors.WaitCursor;
            var users = WindowsServiceUtil.ListWindowsUsers(true);
            // The current start account is kept in the list even if enumeration does not return
            // it. The box is reset to that account, dropping any typed value.
            if (!string.IsNullOrEmpty(myStartUsername) && !users.Contains(myStartUsername)) users.Add(myStartUsername);
            comboBoxServiceUser.Items.Clear();
            comboBoxServiceUser.Items.AddRange(users.ToArray());
            comboBoxServiceUser.Text = myStartUsername;
            Cursor.Current = Cursors.Default;

        }

        /// <summary>
        /// Only the header is reset. The folder text and myWMSLocation keep their values.
        /// </summary>
        private void wizardPageWMSLocation_ShowFromBack(object sender, EventArgs e)
        {
            try
            {
                header1.Title = WMS_LOCATION_TITLE;
                header1.Description = WMS_LOCATION_DESCRIPTION;
            }
            catch { };
        }

        /// <summary>
        /// Only the header changes. Any path typed earlier stays in the box.
        /// </summary>
        private void wizardPageWMSLocation_ShowFromNext(object sender, EventArgs e)
        {
            try
            {
                header1.Title = WMS_LOCATION_TITLE;
                header1.Description = WMS_LOCATION_DESCRIPTION;
            }
            catch { };
        }

        /// <summary>
        /// When the page is skipped, myWMSLocation keeps any value set by an earlier pass through
        /// this page.
        /// </summary>
        private void wizardPageWMSLocation_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            try
            {
                // An empty box skips the page. Otherwise the folder must exist and contain the
                // expected DLL.
                if (textBoxWMSLocation.Text.Length > 0)  // can be skipped
                {
                    // A path that does not exist stops the wizard on this page with a user
                    // message.
                    if (!System.IO.Directory.Exists(textBoxWMSLocation.Text))
                    {
                        throw new UserException("Invalid WMS location");
                    }
                    // The DLL is expected directly in the chosen folder. Subfolders are not
                    // searched.
                    var file = System.IO.Path.Combine(textBoxWMSLocation.Text, "Fensanix.Sbo.Logex.Shared.Implementation.dll");
                    if(!System.IO.File.Exists(file))
                    {
                        throw new UserException("WMS WebAPI file "+file+" not found");
                    }
                    // This stores the full path of the DLL, not the folder. For folder D:\Tools
                    // the saved value is D:\Tools joined with the DLL name.
                    myWMSLocation = file;
                }

            }
            catch (Exception ex)
            {
                HandleException(ex);
                e.Page = wizardPageWMSLocation;
                return;
            }
        }

        private void buttonGetLocation_Click(object sender, EventArgs e)
        {
            // Only a confirmed choice overwrites the box. Cancelling the dialog keeps the typed
            // path.
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBoxWMSLocation.Text = folderBrowserDialog1.SelectedPath;
            }
        }
    }
}
