/*
 * Lists the services from the configuration file and opens a configuration window for the one
 * selected. After that modal window closes, the list is reloaded so saved changes show. The same
 * manager instance is reloaded both for the list and for RewriteConfiguration, which pushes each
 * service's database assignments into its Tomcat or Glassfish server.
 */
namespace GarlaVik.Forms
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using BxServiceLib.Configuration;
    using GarlaVik.Modules.Glassfish;
    using GarlaVik.Modules.Tomcat;

    /// <summary>
    /// The main window: lists the configured services and opens the configuration window of the
    /// one chosen.
    /// </summary>
    public class ServiceManagerForm : Form
    {
        protected BxServiceConfigurationManager myConfigurationManager = new BxServiceConfigurationManager();

        private ListView myServicesListView;
        private ColumnHeader myNameColumn;
        private ColumnHeader myTypeColumn;
        private ColumnHeader myWindowsServiceColumn;
        private Button myConfigureButton;

        public ServiceManagerForm()
        {
            InitializeComponent();
            LoadServices();
        }

        protected void LoadServices()
        {
            myConfigurationManager.Load();
            myServicesListView.Items.Clear();
            foreach (ServiceEntry se in myConfigurationManager.ServiceConfig.Services)
            {
                var item = new ListViewItem(new[] { se.Name, se.Type, se.WindowsServiceName });
                // The entry itself rides on the item, so the configuration window edits the same
                // object the list shows.
                item.Tag = se;
                myServicesListView.Items.Add(item);
            }
        }

        /// <summary>
        /// Writes the databases of the configuration into the application servers: each Tomcat
        /// service gets a context per application and database and its first database as the
        /// default connection; each Glassfish service gets the default pool set to its first
        /// database and one pool and resource per database.
        /// </summary>
        public void RewriteConfiguration()
        {
            myConfigurationManager.Load();
            var databases = myConfigurationManager.DatabaseConfig.Databases;
            foreach (ServiceEntry se in myConfigurationManager.ServiceConfig.Services)
            {
                // The service's first listed database name picks its default connection; this is
                // null when the service lists none or the name is not among the databases.
                DatabaseEntry first = databases.FirstOrDefault(d => d.DatabaseName == se.Databases.FirstOrDefault());
                // Services of any other type are left untouched.
                switch (se.Type)
                {
                    case "tomcat":
                        var tomcat = new TomcatInterface("localhost", se.GetParameterInt("PORT", 0));
                        tomcat.SetAllDatabases(se, se.Databases, databases);
                        tomcat.SetDatabaseForBXConnection(first);
                        break;
                    case "glassfish":
                        var module = new GlassfishConfigurationModule(se);
                        module.Init();
                        GlassfishInterface glassfish = module.NewGlassfishInterface();
                        glassfish.CreateBXConnectionPoolAndResourceIfNeeded();
                        // The default pool is changed only when a first database was found.
                        if (first != null) glassfish.SetDatabaseForBXConnectionPool(first);
                        glassfish.CreatePoolsAndDatabases(se.Databases);
                        break;
                }
            }
        }

        private void myConfigureButton_Click(object sender, EventArgs e)
        {
            // Also reached by double-clicking the list, so the selection is checked here rather
            // than trusted.
            if (myServicesListView.SelectedItems.Count == 0)
            {
                MessageBox.Show("Please select a service from the list");
                return;
            }
            using (var form = new ServiceConfigurationForm((ServiceEntry)myServicesListView.SelectedItems[0].Tag))
                form.ShowDialog(this);
            // Reloads from the file after the dialog, replacing the in-memory entries, so only
            // saved changes remain.
            LoadServices();
        }

        private void InitializeComponent()
        {
            this.myServicesListView = new System.Windows.Forms.ListView();
            this.myNameColumn = new System.Windows.Forms.ColumnHeader();
            this.myTypeColumn = new System.Windows.Forms.ColumnHeader();
            this.myWindowsServiceColumn = new System.Windows.Forms.ColumnHeader();
            this.myConfigureButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // myServicesListView
            // 
            this.myServicesListView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.myServicesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.myNameColumn,
            this.myTypeColumn,
            this.myWindowsServiceColumn});
            this.myServicesListView.FullRowSelect = true;
            this.myServicesListView.HideSelection = false;
            this.myServicesListView.Location = new System.Drawing.Point(12, 12);
            this.myServicesListView.MultiSelect = false;
            this.myServicesListView.Name = "myServicesListView";
            this.myServicesListView.Size = new System.Drawing.Size(460, 250);
            this.myServicesListView.TabIndex = 0;
            this.myServicesListView.View = System.Windows.Forms.View.Details;
            this.myServicesListView.DoubleClick += new System.EventHandler(this.myConfigureButton_Click);
            // 
            // myNameColumn
            // 
            this.myNameColumn.Text = "Service";
            this.myNameColumn.Width = 160;
            // 
            // myTypeColumn
            // 
            this.myTypeColumn.Text = "Type";
            this.myTypeColumn.Width = 120;
            // 
            // myWindowsServiceColumn
            // 
            this.myWindowsServiceColumn.Text = "Windows service";
            this.myWindowsServiceColumn.Width = 160;
            // 
            // myConfigureButton
            // 
            this.myConfigureButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.myConfigureButton.Location = new System.Drawing.Point(372, 272);
            this.myConfigureButton.Name = "myConfigureButton";
            this.myConfigureButton.Size = new System.Drawing.Size(100, 23);
            this.myConfigureButton.TabIndex = 1;
            this.myConfigureButton.Text = "Configure...";
            this.myConfigureButton.Click += new System.EventHandler(this.myConfigureButton_Click);
            // 
            // ServiceManagerForm
            // 
            this.ClientSize = new System.Drawing.Size(484, 307);
            this.Controls.Add(this.myServicesListView);
            this.Controls.Add(this.myConfigureButton);
            this.Name = "ServiceManagerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Service Manager";
            this.ResumeLayout(false);
        }
    }
}
