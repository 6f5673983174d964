/*
 * A WinForms control that shows the applications deployed on the Glassfish server, with a status
 * label saying whether the server is running. The constructor stores the service entry and the
 * configuration module, then builds the controls. LoadData must be called afterwards to ask the
 * module for application names and fill the list. Any exception from that query is taken to mean
 * the server is down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GarlaVik.Modules.Glassfish
{
    public class GlassfishConfigTab : UserControl
    {
        protected BxServiceLib.Configuration.ServiceEntry myServiceEntry;
        protected GlassfishConfigurationModule myGlassfishModule;
        private ListBox myApplicationsListbox;
        private Label label1;
        private Label myGlassfishStatus;
        private System.ComponentModel.IContainer components = null;

        public GlassfishConfigTab(ConfigurationModuleBase confMod, BxServiceLib.Configuration.ServiceEntry se)
        {
            this.myServiceEntry = se;
            this.myGlassfishModule = confMod as GlassfishConfigurationModule;
            InitializeComponent();
        }

        public void LoadData()
        {
            try
            {
                List<string> names = myGlassfishModule.ListApplicationsWithVersions();
                // Names are appended to whatever the list already holds.
                this.myApplicationsListbox.Items.AddRange(names.ToArray());
                myGlassfishStatus.ForeColor = Color.Green;
                myGlassfishStatus.Text = "Glassfish is running.";
            }
            catch (Exception)
            {
                myGlassfishStatus.ForeColor = Color.Red;
                myGlassfishStatus.Text = "Glassfish is NOT running, some options not available.";
                // The list stays empty and is greyed out, so no application can be picked while
                // the server is unreachable.
                myApplicationsListbox.Enabled = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so this branch is skipped and only the
            // base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code
        /// <summary>
        /// The status label sits below the list; its placeholder text is replaced as soon as
        /// LoadData runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.myApplicationsListbox = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.myGlassfishStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // myApplicationsListbox
            // 
            this.myApplicationsListbox.FormattingEnabled = true;
            this.myApplicationsListbox.Location = new System.Drawing.Point(3, 16);
            this.myApplicationsListbox.Name = "myApplicationsListbox";
            this.myApplicationsListbox.Size = new System.Drawing.Size(228, 199);
            this.myApplicationsListbox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Applications";
            // 
            // myGlassfishStatus
            // 
            this.myGlassfishStatus.AutoSize = true;
            this.myGlassfishStatus.Location = new System.Drawing.Point(3, 266);
            this.myGlassfishStatus.Name = "myGlassfishStatus";
            this.myGlassfishStatus.Size = new System.Drawing.Size(85, 13);
            this.myGlassfishStatus.TabIndex = 2;
            this.myGlassfishStatus.Text = "(GlassfishStatus)";
            // 
            // GlassfishConfigTab
            // 
            this.Controls.Add(this.myGlassfishStatus);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.myApplicationsListbox);
            this.Name = "GlassfishConfigTab";
            this.Size = new System.Drawing.Size(508, 333);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
