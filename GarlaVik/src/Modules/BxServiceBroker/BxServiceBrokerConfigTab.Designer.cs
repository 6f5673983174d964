namespace GarlaVik.Modules.BxServiceBroker
{
    partial class BxServiceBrokerConfigTab
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.myApplicationsListbox = new System.Windows.Forms.ListBox();
            this.mySBStatus = new System.Windows.Forms.Label();
            this.myOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.ToolStrip = new System.Windows.Forms.ToolStrip();
            this.ModuleContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ButtonInstallModule = new System.Windows.Forms.ToolStripButton();
            this.ButtonRemoveModule = new System.Windows.Forms.ToolStripButton();
            this.ButtonAdminPage = new System.Windows.Forms.ToolStripButton();
            this.ButtonRemoveAll = new System.Windows.Forms.ToolStripButton();
            this.InstallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RemoveModuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RemoveAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStrip.SuspendLayout();
            this.ModuleContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // myApplicationsListbox
            // 
            this.myApplicationsListbox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.myApplicationsListbox.ContextMenuStrip = this.ModuleContextMenuStrip;
            this.myApplicationsListbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myApplicationsListbox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.myApplicationsListbox.FormattingEnabled = true;
            this.myApplicationsListbox.IntegralHeight = false;
            this.myApplicationsListbox.ItemHeight = 40;
            this.myApplicationsListbox.Location = new System.Drawing.Point(0, 25);
            this.myApplicationsListbox.Name = "myApplicationsListbox";
            this.myApplicationsListbox.Size = new System.Drawing.Size(508, 290);
            this.myApplicationsListbox.TabIndex = 0;
            this.myApplicationsListbox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.myApplicationsListbox_DrawItem);
            this.myApplicationsListbox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.myApplicationsListbox_MouseDown);
            // 
            // mySBStatus
            // 
            this.mySBStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.mySBStatus.ForeColor = System.Drawing.Color.White;
            this.mySBStatus.Location = new System.Drawing.Point(0, 315);
            this.mySBStatus.Name = "mySBStatus";
            this.mySBStatus.Size = new System.Drawing.Size(508, 18);
            this.mySBStatus.TabIndex = 2;
            this.mySBStatus.Text = "(SBStatus)";
            this.mySBStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // myOpenFileDialog
            // 
            this.myOpenFileDialog.Filter = "Fensanix ServiceBroker Module Package|*.bxp";
            this.myOpenFileDialog.Multiselect = true;
            this.myOpenFileDialog.Title = "Select a ServiceBroker Module Package";
            // 
            // ToolStrip
            // 
            this.ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ButtonInstallModule,
            this.ButtonRemoveModule,
            this.ButtonAdminPage,
            this.ButtonRemoveAll});
            this.ToolStrip.Location = new System.Drawing.Point(0, 0);
            this.ToolStrip.Name = "ToolStrip";
            this.ToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ToolStrip.Size = new System.Drawing.Size(508, 25);
            this.ToolStrip.TabIndex = 9;
            // 
            // ModuleContextMenuStrip
            // 
            this.ModuleContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.InstallToolStripMenuItem,
            this.RemoveModuleToolStripMenuItem,
            this.RemoveAllToolStripMenuItem});
            this.ModuleContextMenuStrip.Name = "ModuleContextMenuStrip";
            this.ModuleContextMenuStrip.Size = new System.Drawing.Size(162, 70);
            // 
            // ButtonInstallModule
            // 
            this.ButtonInstallModule.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ButtonInstallModule.Image = global::GarlaVik.Properties.Resources.action_add_16xLG;
            this.ButtonInstallModule.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ButtonInstallModule.Name = "ButtonInstallModule";
            this.ButtonInstallModule.Size = new System.Drawing.Size(23, 22);
            this.ButtonInstallModule.Text = "Add Module";
            this.ButtonInstallModule.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // ButtonRemoveModule
            // 
            this.ButtonRemoveModule.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ButtonRemoveModule.Image = global::GarlaVik.Properties.Resources.action_Cancel_16xLG;
            this.ButtonRemoveModule.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ButtonRemoveModule.Name = "ButtonRemoveModule";
            this.ButtonRemoveModule.Size = new System.Drawing.Size(23, 22);
            this.ButtonRemoveModule.Text = "Remove Module";
            this.ButtonRemoveModule.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // ButtonAdminPage
            // 
            this.ButtonAdminPage.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ButtonAdminPage.Image = global::GarlaVik.Properties.Resources.gear_16xLG;
            this.ButtonAdminPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ButtonAdminPage.Name = "ButtonAdminPage";
            this.ButtonAdminPage.Size = new System.Drawing.Size(92, 22);
            this.ButtonAdminPage.Text = "Admin Page";
            this.ButtonAdminPage.Click += new System.EventHandler(this.ButtonAdminPage_Click);
            // 
            // ButtonRemoveAll
            // 
            this.ButtonRemoveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ButtonRemoveAll.Image = global::GarlaVik.Properties.Resources.StatusAnnotations_Critical_16xLG_color;
            this.ButtonRemoveAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ButtonRemoveAll.Name = "ButtonRemoveAll";
            this.ButtonRemoveAll.Size = new System.Drawing.Size(23, 22);
            this.ButtonRemoveAll.Text = "Remove All";
            this.ButtonRemoveAll.Click += new System.EventHandler(this.buttonRemoveAll_Click);
            // 
            // InstallToolStripMenuItem
            // 
            this.InstallToolStripMenuItem.Image = global::GarlaVik.Properties.Resources.action_add_16xLG;
            this.InstallToolStripMenuItem.Name = "InstallToolStripMenuItem";
            this.InstallToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.InstallToolStripMenuItem.Text = "Install Module...";
            this.InstallToolStripMenuItem.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // RemoveModuleToolStripMenuItem
            // 
            this.RemoveModuleToolStripMenuItem.Image = global::GarlaVik.Properties.Resources.action_Cancel_16xLG;
            this.RemoveModuleToolStripMenuItem.Name = "RemoveModuleToolStripMenuItem";
            this.RemoveModuleToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.RemoveModuleToolStripMenuItem.Text = "Remove Module";
            this.RemoveModuleToolStripMenuItem.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // RemoveAllToolStripMenuItem
            // 
            this.RemoveAllToolStripMenuItem.Image = global::GarlaVik.Properties.Resources.StatusAnnotations_Critical_16xLG_color;
            this.RemoveAllToolStripMenuItem.Name = "RemoveAllToolStripMenuItem";
            this.RemoveAllToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.RemoveAllToolStripMenuItem.Text = "Remove all";
            this.RemoveAllToolStripMenuItem.Click += new System.EventHandler(this.buttonRemoveAll_Click);
            // 
            // BxServiceBrokerConfigTab
            // 
            this.Controls.Add(this.myApplicationsListbox);
            this.Controls.Add(this.ToolStrip);
            this.Controls.Add(this.mySBStatus);
            this.Name = "BxServiceBrokerConfigTab";
            this.Size = new System.Drawing.Size(508, 333);
            this.Load += new System.EventHandler(this.BxServiceBrokerConfigTab_Load);
            this.ToolStrip.ResumeLayout(false);
            this.ToolStrip.PerformLayout();
            this.ModuleContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox myApplicationsListbox;
        private System.Windows.Forms.Label mySBStatus;
        private System.Windows.Forms.OpenFileDialog myOpenFileDialog;
        private System.Windows.Forms.ToolStrip ToolStrip;
        private System.Windows.Forms.ToolStripButton ButtonInstallModule;
        private System.Windows.Forms.ToolStripButton ButtonRemoveModule;
        private System.Windows.Forms.ToolStripButton ButtonAdminPage;
        private System.Windows.Forms.ToolStripButton ButtonRemoveAll;
        private System.Windows.Forms.ContextMenuStrip ModuleContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem InstallToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RemoveModuleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RemoveAllToolStripMenuItem;
    }
}
