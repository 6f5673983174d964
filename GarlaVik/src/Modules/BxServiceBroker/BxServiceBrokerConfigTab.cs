/*
 * Lists the modules registered with the broker Windows service in an owner-drawn list, and lets
 * the user install packages, remove one or all modules, and open the admin page. LoadData reads
 * the admin port from the service entry and checks whether the service runs. If it does, the list
 * is filled through RefreshAppsAndServiceEntry; if not, a stopped status is shown and the list is
 * disabled. Install and remove actions call the configuration module, then
 * RestartBrokerServiceWithApplicationRefresh stops and starts the service and reloads both the
 * list and the form's MODULES value. myIsRunning is set only in LoadData, so the button handlers
 * rely on LoadData having run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using BxServiceBrokerInterface;
using BxServiceLib.Base;
using BxServiceLib.Configuration;
using GarlaVik.Forms;
using GarlaVik.Properties;

namespace GarlaVik.Modules.BxServiceBroker
{
    public partial class BxServiceBrokerConfigTab : UserControl
    {
        protected ServiceEntry myServiceEntry;
        public const string CONFIG_PORT = "PORT";
        public const string PARAM_MODULES = "MODULES";
        public const string BROKER_MODULE_NAME = "BxServiceBroker.Admin.WebAPI.dll";
        /// <summary>
        /// Created on the first DrawItem call from that item's font, then reused for every later
        /// row.
        /// </summary>
        private Font myBoldFont;
        protected BxServiceBrokerConfigurationModule myBxServiceBrokerConfigurationModule;
        protected ServiceConfigurationForm myServiceConfigurationForm;
        /// <summary>
        /// Distinct application keys without the broker's own module; null until a refresh gets
        /// past the listing call.
        /// </summary>
        private List<string> myRegisteredApplications;
        protected bool myIsRunning;

        public string AdminPageLink => "http://localhost:" + myBxServiceBrokerConfigurationModule.AdminPort + "/admin";

        public BxServiceBrokerConfigTab(ConfigurationModuleBase confMod, ServiceEntry se, ServiceConfigurationForm confForm)
		{
			InitializeComponent();
			myServiceEntry = se;
			// confMod must be a BxServiceBrokerConfigurationModule; otherwise the as-cast leaves
			// this field null and the first use of it throws.
			this.myBxServiceBrokerConfigurationModule = confMod as BxServiceBrokerConfigurationModule;
			this.myServiceConfigurationForm = confForm;
            this.ToolStrip.Renderer = new MenuStripRenderer();
		}

		/// <summary>
		/// Reloads the list box and the name list from the configuration module, then copies the
		/// stored MODULES parameter into the configuration form. It does nothing while the service
		/// is not running, and any exception is only shown in a message box.
		/// </summary>
		protected void RefreshAppsAndServiceEntry()
		{
			try
			{
				// The live status is checked here rather than myIsRunning, because this also runs
				// right after a restart.
				using (ServiceController sc = new ServiceController(myServiceEntry.WindowsServiceName))
                    if (sc.Status != ServiceControllerStatus.Running) return;

                // Cleared before listing, so a throwing ListApplicationsWithVersions leaves
                // GetRegisteredApplications returning null instead of the old names.
                this.myRegisteredApplications = null;
				List<KeyValuePair<string, AppInfo>> appList = this.myBxServiceBrokerConfigurationModule.ListApplicationsWithVersions();
				this.myRegisteredApplications = new List<string>();
                var appInfoList = new List<AppInfo>();
				foreach (KeyValuePair<string, AppInfo> registeredApplication in appList)
                {
                    // The first entry per key wins, so keys A, A, B give two names and two list
                    // rows.
                    if (!myRegisteredApplications.Contains(registeredApplication.Key))
                    {
                        myRegisteredApplications.Add(registeredApplication.Key);
                        appInfoList.Add(registeredApplication.Value);
                    }
                }
                // Only the name list drops the broker module; its AppInfo row stays in appInfoList
                // and so in the list box.
                this.myRegisteredApplications.Remove(BROKER_MODULE_NAME);
				this.myApplicationsListbox.Items.Clear();
                this.myApplicationsListbox.Items.AddRange(appInfoList.ToArray());

                //refresh CustomModules in "myServiceEntry"
                BxServiceConfigurationManager bxservconfman = new BxServiceConfigurationManager();
				// The configuration is loaded fresh from its store so that MODULES reflects what
				// an install or remove just changed.
				bxservconfman.Load();
                ServiceEntry servEntry = bxservconfman.GetConfigurationForService(myServiceEntry.ID);
				string customModules = servEntry.GetParameter(PARAM_MODULES);
				myServiceConfigurationForm.SetPropertyValue(PARAM_MODULES, customModules);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		public void LoadData()
		{
			// 0 is passed as the fallback when the entry has no PORT parameter.
			myBxServiceBrokerConfigurationModule.AdminPort = myServiceEntry.GetParameterInt(CONFIG_PORT, 0);

            using (ServiceController sc = new ServiceController(myServiceEntry.WindowsServiceName))
            {
				// Assumed running, then cleared for every status other than Running, including
				// StartPending.
				myIsRunning = true;
				if (sc.Status != ServiceControllerStatus.Running)
				{
					myIsRunning = false;
				}
            }

			if (myIsRunning)
			{
                this.RefreshAppsAndServiceEntry();
                this.mySBStatus.BackColor = Color.SeaGreen;
                this.mySBStatus.Text = "Fensanix Service Broker is running.";
            }
			else
			{
				this.myApplicationsListbox.Items.Clear();
				this.mySBStatus.BackColor = Color.Firebrick;
				this.mySBStatus.Text = "Fensanix Service Broker is not running";
				this.myApplicationsListbox.Enabled = false;
			}
		}

		/// <summary>
		/// Forces a refresh first and returns a read-only view of the field, or null when no list
		/// has been built.
		/// </summary>
		public IList<string> GetRegisteredApplications()
		{
			RefreshAppsAndServiceEntry();
			return myRegisteredApplications == null ? null : myRegisteredApplications.AsReadOnly();
		}

        private void buttonInstall_Click(object sender, EventArgs e)
		{
			try
			{
				// Uses the state cached by LoadData, not a live status check.
				if (!myIsRunning)
				{
					MessageBox.Show("Fensanix Service Broker must be running for install!");
					return;
				}
				if (this.myOpenFileDialog.ShowDialog() == DialogResult.OK)
				{
                    int moduleCount = 0;
                    Cursor.Current = Cursors.WaitCursor;
                    // The dialog allows several packages at once; an exception on one file skips
                    // the remaining files and the restart.
                    foreach (string packageFile in this.myOpenFileDialog.FileNames)
                    {
                        myBxServiceBrokerConfigurationModule.InstallModulePackage(packageFile);
                        ++moduleCount;
                    }

                    Cursor.Current = Cursors.Default;
                    // The count covers only packages whose install call returned, for example 3
                    // files give "3 modules installed".
                    MessageBox.Show($"{moduleCount} modules installed, restarting service...");
                    Cursor.Current = Cursors.WaitCursor;
                    this.RestartBrokerServiceWithApplicationRefresh();
                    Cursor.Current = Cursors.Default;
                }
            }
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			try
			{
				if (myApplicationsListbox.SelectedItem == null)
				{
					MessageBox.Show("Please select a module to remove from the list");
					return;
				}
				if (!myIsRunning)
				{
					MessageBox.Show("Fensanix Service Broker must be running for remove!");
					return;
				}

				// The selected row must hold an AppInfo. A name such as "Orders 2" is cut at its
				// first space to "Orders" before removal.
				string moduleName = (myApplicationsListbox.SelectedItem as AppInfo).AppName;
                //remove custom module number
                if (moduleName.Contains(" "))
                    moduleName = moduleName.Substring(0, moduleName.IndexOf(" "));
                Cursor.Current = Cursors.WaitCursor;
                myBxServiceBrokerConfigurationModule.RemoveModulePackage(moduleName);
                Cursor.Current = Cursors.Default;
                MessageBox.Show($"{moduleName} module removed, restarting service...");
                Cursor.Current = Cursors.WaitCursor;
                this.RestartBrokerServiceWithApplicationRefresh();
                Cursor.Current = Cursors.Default;
            }
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

        /// <summary>
        /// Acts only for entries of type "bxservicebroker"; for any other type it does nothing. Its
        /// own catch shows errors, so callers never see a restart failure.
        /// </summary>
        private void RestartBrokerServiceWithApplicationRefresh()
        {
            if (myServiceEntry.Type == "bxservicebroker")
            {
                try
                {
                    using (ServiceController sercon = new ServiceController(myServiceEntry.WindowsServiceName))
                    {
                        // A service already stopped skips Stop and goes straight to Start.
                        if (sercon.Status.Equals(ServiceControllerStatus.Running) || sercon.Status.Equals(ServiceControllerStatus.StartPending))
                        {
                            sercon.Stop();
                        }
                        // WaitForStatus has no timeout here, so the UI thread blocks until the
                        // service reaches Stopped and then Running.
                        sercon.WaitForStatus(ServiceControllerStatus.Stopped);
                        sercon.Start();
                        sercon.WaitForStatus(ServiceControllerStatus.Running);
                    }
                    this.RefreshAppsAndServiceEntry();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error occurred during broker service restart.\n" + ex.ToString());
                }
            }
        }

        private void buttonRemoveAll_Click(object sender, EventArgs e)
		{
			try
			{
                // With the service stopped, no package is removed; the name list is emptied and
                // handed to the form's property reset.
                if (!myIsRunning)
                {
                    this.myRegisteredApplications = new List<string>();
                    RemoveModuleRegistrationsFromProperties();
                }
                else
                {
                    int removedPackages = 0;
                    // Each list-box row is removed by its name cut at the first space, the same
                    // rule as single removal.
                    foreach (object item in myApplicationsListbox.Items)
                    {
                        string moduleName = (item as AppInfo).AppName;
                        //remove custom module number
                        if (moduleName.Contains(" "))
                            moduleName = moduleName.Substring(0, moduleName.IndexOf(" "));
                        Cursor.Current = Cursors.WaitCursor;
                        myBxServiceBrokerConfigurationModule.RemoveModulePackage(moduleName);
                        Cursor.Current = Cursors.Default;
                        ++removedPackages;
                    }

                    // An empty list removes nothing and skips both the message and the restart.
                    if (removedPackages > 0)
                    {
                        MessageBox.Show($"{removedPackages} module(s) removed, restarting service...");
                        Cursor.Current = Cursors.WaitCursor;
                        this.RestartBrokerServiceWithApplicationRefresh();
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void RemoveModuleRegistrationsFromProperties()
		{
			// Save comes before RefreshPropertyGrid, so the grid shows the stored values.
			this.myServiceConfigurationForm.ResetProperties(this.myRegisteredApplications.AsReadOnly());
			this.myServiceConfigurationForm.SaveProperties();
			this.myServiceConfigurationForm.RefreshPropertyGrid();
		}

		private void BxServiceBrokerConfigTab_Load(object sender, EventArgs e)
		{
			this.Dock = DockStyle.Fill;
		}

        private void ButtonAdminPage_Click(object sender, EventArgs e)
        {
            Process.Start(this.AdminPageLink);
        }

        private void myApplicationsListbox_MouseDown(object sender, MouseEventArgs e)
        {
            // Right-click selects the row under the pointer so the context menu acts on it;
            // IndexFromPoint gives -1 below the last row, which leaves the selection alone.
            if (e.Button == MouseButtons.Right)
            {
                int currentIndex = myApplicationsListbox.IndexFromPoint(e.Location);
                if (currentIndex >= 0)
                    myApplicationsListbox.SelectedIndex = currentIndex;
            }
        }

        private void myApplicationsListbox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when the list box repaints with no items.
            if (e.Index < 0) return;

            var backColor = ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                ? MenuStripRenderer.BXSelectionColor
                : e.BackColor;
            var foreColor = ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                ? Color.Black
                : e.ForeColor;

            using (var backBrush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(backBrush, e.Bounds);
            }

            // Rows are 40 pixels high: a 32-pixel status icon at offset (2,2), text starting 40
            // pixels in. With Top 80 and a name 15 pixels high, the name is drawn at 80+20-15-1 =
            // 84 and the version at 80+20+1 = 101.
            var ai = myApplicationsListbox.Items[e.Index] as AppInfo;
            if (myBoldFont == null)
                myBoldFont = new Font(e.Font, FontStyle.Bold);
            using (var foreBrush = new SolidBrush(foreColor))
            {
                var appNameSF = e.Graphics.MeasureString(ai.AppName, myBoldFont);
                var versionSF = e.Graphics.MeasureString(ai.Version, e.Font);
                e.Graphics.DrawString(ai.AppName, myBoldFont, foreBrush, new Rectangle(e.Bounds.Left + 40, e.Bounds.Top + e.Bounds.Height / 2 - (int)appNameSF.Height - 1, e.Bounds.Width - 40, (int)appNameSF.Height), StringFormat.GenericDefault);
                e.Graphics.DrawString(ai.Version, e.Font, foreBrush, new Rectangle(e.Bounds.Left + 40, e.Bounds.Top + e.Bounds.Height / 2 + 1, e.Bounds.Width - 40, (int)versionSF.Height), StringFormat.GenericDefault);
                // AppInfo.Status picks the OK icon when true and the critical icon when false.
                e.Graphics.DrawImage(ai.Status ? Resources.StatusAnnotations_Complete_and_ok_32xMD : Resources.StatusAnnotations_Critical_32xMD, e.Bounds.Left + 2, e.Bounds.Top + 2);
                e.DrawFocusRectangle();
            }



            //draw bottom line
            if (e.Bounds.Width > 8)
            {
                // Alpha 64 turns the item's text color into a faint separator.
                using (Pen linePen = new Pen(Color.FromArgb(64, e.ForeColor)))
                {
                    e.Graphics.DrawLine(linePen, e.Bounds.Left + 4, e.Bounds.Bottom - 1, e.Bounds.Width - 8, e.Bounds.Bottom - 1);
                }
            }
        }
    }
}
