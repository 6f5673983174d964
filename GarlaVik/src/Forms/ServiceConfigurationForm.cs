/*
 * Edits one service. The constructor picks a configuration module and an optional tab by the
 * service's type, then fills a CustomClass with the service's parameters as editable strings for
 * the property grid. The Load handler lets the module add its own properties and the tab load its
 * data. Saving merges the parameter values into a freshly loaded configuration file, writes it,
 * then hands the same property list to the module. The tab and the grid share that list through
 * SetPropertyValue and ResetProperties.
 */
namespace GarlaVik.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using BxServiceLib.Base;
    using BxServiceLib.Configuration;
    using GarlaVik.Modules;
    using GarlaVik.Modules.BxServiceBroker;
    using GarlaVik.Modules.Glassfish;

    /// <summary>
    /// Shows one service's parameters and its module's properties in a property grid, with the
    /// tab of the service's type beside them.
    /// </summary>
    public class ServiceConfigurationForm : Form
    {
        public const string CATEGORY_PARAMETERS = "Parameters";

        protected ServiceEntry myServiceEntry;
        protected ConfigurationModuleBase myModule;
        protected CustomClass myProperties = new CustomClass();
        /// <summary>
        /// Set only for types that have a tab; otherwise null, which the Load handler allows for.
        /// </summary>
        protected Action myLoadTabData;

        private TabControl myTabControl;
        private TabPage myParametersPage;
        private PropertyGrid myPropertyGrid;
        private Panel myButtonPanel;
        private Button mySaveButton;
        private Button myCloseButton;

        public ServiceConfigurationForm(ServiceEntry se)
        {
            InitializeComponent();
            myServiceEntry = se;
            this.Text = se.Name + " configuration";

            UserControl tab = null;
            switch (se.Type)
            {
                case "bxservicebroker":
                    myModule = new BxServiceBrokerConfigurationModule();
                    var brokerTab = new BxServiceBrokerConfigTab(myModule, se, this);
                    myLoadTabData = brokerTab.LoadData;
                    tab = brokerTab;
                    break;
                case "glassfish":
                    myModule = new GlassfishConfigurationModule(se);
                    var glassfishTab = new GlassfishConfigTab(myModule, se);
                    myLoadTabData = glassfishTab.LoadData;
                    tab = glassfishTab;
                    break;
                default:
                    // Unknown types get the base module and only the Parameters page.
                    myModule = new ConfigurationModuleBase();
                    break;
            }
            if (tab != null)
            {
                var page = new TabPage(se.Type);
                tab.Dock = DockStyle.Fill;
                page.Controls.Add(tab);
                myTabControl.TabPages.Add(page);
            }

            foreach (ParameterEntry p in se.Parameters)
                myProperties.Add(new CustomProperty(CATEGORY_PARAMETERS, p.Name, p.Description, p.Value, typeof(string), false, true, p.Name));
            myPropertyGrid.SelectedObject = myProperties;
        }

        /// <summary>
        /// Reads the module and the tab's data once the window is there, so that a failure shows
        /// its message over an open window.
        /// </summary>
        private void ServiceConfigurationForm_Load(object sender, EventArgs e)
        {
            try
            {
                // A failure here, including one in the tab's LoadData, is shown as a message and
                // leaves the grid with whatever was added before it.
                myModule.Init();
                myModule.AddProperties(myProperties);
                RefreshPropertyGrid();
                myLoadTabData?.Invoke();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        public void SetPropertyValue(string name, object value)
        {
            // Every property with this name is set, whatever its category, so a module property
            // sharing a parameter's name changes too.
            for (int i = 0; i < myProperties.Count; i++)
            {
                if (myProperties[i].Name == name)
                    myProperties[i].Value = value;
            }
            RefreshPropertyGrid();
        }

        /// <summary>
        /// Leaves only the given module names registered in the MODULES parameter.
        /// </summary>
        public void ResetProperties(IEnumerable<string> registeredModules)
        {
            for (int i = 0; i < myProperties.Count; i++)
            {
                CustomProperty p = myProperties[i];
                if (p.Category == CATEGORY_PARAMETERS && p.Name == BxServiceBrokerConfigTab.PARAM_MODULES)
                {
                    // Splits on commas dropping empty items, keeps the names found after trimming
                    // and joins with plain commas; "a, b,,c" with a and c registered becomes
                    // "a,c".
                    var modules = Convert.ToString(p.Value).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    p.Value = string.Join(",", modules.Where(m => registeredModules.Contains(m.Trim())));
                }
            }
        }

        /// <summary>
        /// Writes the parameters back to the configuration file, then lets the module save its
        /// own properties.
        /// </summary>
        public void SaveProperties()
        {
            var cmgr = new BxServiceConfigurationManager();
            // Reloads the file instead of using the form's entry, so changes saved elsewhere in
            // the meantime are kept and only matching parameters are overwritten.
            cmgr.Load();
            ServiceEntry saved = cmgr.GetConfigurationForService(myServiceEntry.ID);
            for (int i = 0; i < myProperties.Count; i++)
            {
                CustomProperty p = myProperties[i];
                ParameterEntry parameter = saved.Parameters.FirstOrDefault(x => x.Name == p.Name);
                // Module properties, and parameters with no saved counterpart, are skipped and
                // never added to the file.
                if (p.Category == CATEGORY_PARAMETERS && parameter != null)
                    parameter.Value = Convert.ToString(p.Value);
            }
            cmgr.Save();
            // The entry the form was opened with now shares the saved parameter list.
            myServiceEntry.Parameters = saved.Parameters;
            // The module saves after the file is written, so a module failure still leaves the
            // parameters saved; the click handler shows its message.
            myModule.SaveProperties(myProperties);
        }

        public void RefreshPropertyGrid()
        {
            myPropertyGrid.Refresh();
        }

        private void mySaveButton_Click(object sender, EventArgs e)
        {
            try
            {
                SaveProperties();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void myCloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.myTabControl = new System.Windows.Forms.TabControl();
            this.myParametersPage = new System.Windows.Forms.TabPage();
            this.myPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.myButtonPanel = new System.Windows.Forms.Panel();
            this.mySaveButton = new System.Windows.Forms.Button();
            this.myCloseButton = new System.Windows.Forms.Button();
            this.myTabControl.SuspendLayout();
            this.myParametersPage.SuspendLayout();
            this.myButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // myTabControl
            // 
            this.myTabControl.Controls.Add(this.myParametersPage);
            this.myTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myTabControl.Name = "myTabControl";
            this.myTabControl.TabIndex = 0;
            // 
            // myParametersPage
            // 
            this.myParametersPage.Controls.Add(this.myPropertyGrid);
            this.myParametersPage.Name = "myParametersPage";
            this.myParametersPage.Text = "Parameters";
            // 
            // myPropertyGrid
            // 
            this.myPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myPropertyGrid.Name = "myPropertyGrid";
            this.myPropertyGrid.ToolbarVisible = false;
            // 
            // myButtonPanel
            // 
            this.myButtonPanel.Controls.Add(this.mySaveButton);
            this.myButtonPanel.Controls.Add(this.myCloseButton);
            this.myButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.myButtonPanel.Name = "myButtonPanel";
            this.myButtonPanel.Size = new System.Drawing.Size(524, 40);
            // 
            // mySaveButton
            // 
            this.mySaveButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.mySaveButton.Location = new System.Drawing.Point(356, 8);
            this.mySaveButton.Name = "mySaveButton";
            this.mySaveButton.Size = new System.Drawing.Size(75, 23);
            this.mySaveButton.TabIndex = 1;
            this.mySaveButton.Text = "Save";
            this.mySaveButton.Click += new System.EventHandler(this.mySaveButton_Click);
            // 
            // myCloseButton
            // 
            this.myCloseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.myCloseButton.Location = new System.Drawing.Point(437, 8);
            this.myCloseButton.Name = "myCloseButton";
            this.myCloseButton.Size = new System.Drawing.Size(75, 23);
            this.myCloseButton.TabIndex = 2;
            this.myCloseButton.Text = "Close";
            this.myCloseButton.Click += new System.EventHandler(this.myCloseButton_Click);
            // 
            // ServiceConfigurationForm
            // 
            this.ClientSize = new System.Drawing.Size(524, 420);
            this.Controls.Add(this.myTabControl);
            this.Controls.Add(this.myButtonPanel);
            this.Name = "ServiceConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.ServiceConfigurationForm_Load);
            this.myTabControl.ResumeLayout(false);
            this.myParametersPage.ResumeLayout(false);
            this.myButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
