using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Gui.Wizard
{
    /// <summary>
    /// Shows one page of Pages at a time above a Back / Next / Cancel button bar. The pages are
    /// also in Controls (Dock=Fill); only the active one is visible. The first page is active at
    /// start and gets no ShowFromNext then.
    /// </summary>
    public class Wizard : UserControl
    {
        public readonly List<WizardPage> Pages = new List<WizardPage>();

        /// <summary>
        /// Raised by Cancel. Unless a handler sets Cancel, the parent form is closed.
        /// </summary>
        public event CancelEventHandler CloseFromCancel;

        private int myIndex;

        private Panel myButtonPanel;
        private Button myButtonBack;
        private Button myButtonNext;
        private Button myButtonCancel;

        public Wizard()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.myButtonPanel = new System.Windows.Forms.Panel();
            this.myButtonBack = new System.Windows.Forms.Button();
            this.myButtonNext = new System.Windows.Forms.Button();
            this.myButtonCancel = new System.Windows.Forms.Button();
            this.myButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // myButtonPanel
            // 
            this.myButtonPanel.Controls.Add(this.myButtonBack);
            this.myButtonPanel.Controls.Add(this.myButtonNext);
            this.myButtonPanel.Controls.Add(this.myButtonCancel);
            this.myButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.myButtonPanel.Location = new System.Drawing.Point(0, 266);
            this.myButtonPanel.Name = "myButtonPanel";
            this.myButtonPanel.Size = new System.Drawing.Size(467, 48);
            this.myButtonPanel.TabIndex = 0;
            // 
            // myButtonBack
            // 
            this.myButtonBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.myButtonBack.Location = new System.Drawing.Point(218, 12);
            this.myButtonBack.Name = "myButtonBack";
            this.myButtonBack.Size = new System.Drawing.Size(75, 23);
            this.myButtonBack.TabIndex = 1;
            this.myButtonBack.Text = "< Back";
            this.myButtonBack.Click += new System.EventHandler(this.myButtonBack_Click);
            // 
            // myButtonNext
            // 
            this.myButtonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.myButtonNext.Location = new System.Drawing.Point(293, 12);
            this.myButtonNext.Name = "myButtonNext";
            this.myButtonNext.Size = new System.Drawing.Size(75, 23);
            this.myButtonNext.TabIndex = 0;
            this.myButtonNext.Text = "Next >";
            this.myButtonNext.Click += new System.EventHandler(this.myButtonNext_Click);
            // 
            // myButtonCancel
            // 
            this.myButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.myButtonCancel.Location = new System.Drawing.Point(380, 12);
            this.myButtonCancel.Name = "myButtonCancel";
            this.myButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.myButtonCancel.TabIndex = 2;
            this.myButtonCancel.Text = "Cancel";
            this.myButtonCancel.Click += new System.EventHandler(this.myButtonCancel_Click);
            // 
            // Wizard
            // 
            this.Controls.Add(this.myButtonPanel);
            this.Name = "Wizard";
            this.Size = new System.Drawing.Size(467, 314);
            this.myButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The designer adds the pages after the button panel. Docking runs from the last control
        /// to the first, so the panel goes last in Controls to be docked before the Fill pages.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            myButtonPanel.SendToBack();
            if (Pages.Count > 0) ShowPage(0);
        }

        private void ShowPage(int index)
        {
            myIndex = index;
            for (int i = 0; i < Pages.Count; i++)
                Pages[i].Visible = i == index;
            myButtonBack.Enabled = index > 0;
            myButtonNext.Text = IsFinish() ? "Finish" : "Next >";
        }

        private bool IsFinish()
        {
            return myIndex == Pages.Count - 1 || Pages[myIndex].IsFinishPage;
        }

        /// <summary>
        /// On a finish page, PageEventArgs.Page is the page itself, so the wizard stays there
        /// unless the handler picks another page.
        /// </summary>
        private void myButtonNext_Click(object sender, EventArgs e)
        {
            WizardPage page = Pages[myIndex];
            PageEventArgs args = new PageEventArgs(IsFinish() ? page : Pages[myIndex + 1]);
            page.OnCloseFromNext(args);
            if (args.Page == page) return;
            ShowPage(Pages.IndexOf(args.Page));
            args.Page.OnShowFromNext();
        }

        private void myButtonBack_Click(object sender, EventArgs e)
        {
            ShowPage(myIndex - 1);
            Pages[myIndex].OnShowFromBack();
        }

        private void myButtonCancel_Click(object sender, EventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();
            CloseFromCancel?.Invoke(this, args);
            if (!args.Cancel) FindForm()?.Close();
        }
    }
}
