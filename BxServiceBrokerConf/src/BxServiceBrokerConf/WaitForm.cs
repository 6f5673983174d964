/*
 * Shows a modal wait window with a marquee bar and runs a caller-supplied action on a
 * BackgroundWorker once the window is first shown. The completion handler stores any exception and
 * closes the window. Because RunWorkerAsync is called from OnShown on the UI thread, that handler
 * also runs on the UI thread. SetWorkerAction must be called before the window is shown, since
 * DoWork calls the action unchecked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BxServiceBrokerConf
{
    /// <summary>
    /// A modal "please wait" dialog. Once shown it runs the worker action on a BackgroundWorker and
    /// closes when the action ends; an exception thrown by the action is kept in ErrorException.
    /// </summary>
    public class WaitForm : Form
    {
        public Exception ErrorException;

        private Action<BackgroundWorker> myWorkerAction;

        private Label myLabel;
        private ProgressBar myProgressBar;
        private BackgroundWorker myWorker;

        public WaitForm(Form owner)
        {
            InitializeComponent();
            Owner = owner;
        }

        private void InitializeComponent()
        {
            this.myLabel = new System.Windows.Forms.Label();
            this.myProgressBar = new System.Windows.Forms.ProgressBar();
            this.myWorker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // myLabel
            // 
            this.myLabel.Location = new System.Drawing.Point(12, 12);
            this.myLabel.Name = "myLabel";
            this.myLabel.Size = new System.Drawing.Size(276, 20);
            this.myLabel.TabIndex = 0;
            this.myLabel.Text = "Please wait";
            // 
            // myProgressBar
            // 
            this.myProgressBar.Location = new System.Drawing.Point(12, 40);
            this.myProgressBar.Name = "myProgressBar";
            this.myProgressBar.Size = new System.Drawing.Size(276, 23);
            this.myProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.myProgressBar.TabIndex = 1;
            // 
            // myWorker
            // 
            this.myWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.myWorker_DoWork);
            this.myWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.myWorker_RunWorkerCompleted);
            // 
            // WaitForm
            // 
            this.ClientSize = new System.Drawing.Size(300, 78);
            this.ControlBox = false;
            this.Controls.Add(this.myLabel);
            this.Controls.Add(this.myProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "WaitForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Please wait";
            this.ResumeLayout(false);
        }

        public void SetText(string text)
        {
            myLabel.Text = text;
        }

        public void SetWorkerAction(Action<BackgroundWorker> action)
        {
            myWorkerAction = action;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            myWorker.RunWorkerAsync();
        }

        private void myWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            myWorkerAction(myWorker);
        }

        private void myWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Null when the action returned normally; an exception thrown inside DoWork arrives
            // here instead of escaping.
            ErrorException = e.Error;
            Close();
        }
    }
}
