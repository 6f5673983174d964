using System;
using System.Windows.Forms;

namespace Gui.Wizard
{
	/// <summary>
	/// Uses the usual sender-plus-arguments event signature for page events.
	/// </summary>
	public delegate void PageEventHandler(object sender, PageEventArgs e);

	/// <summary>
	/// One page of a Wizard. The wizard raises the events below when it leaves or shows the page.
	/// </summary>
	public class WizardPage : Panel
	{
		/// <summary>
		/// Makes the Next button read "Finish" on this page even if it is not the last one.
		/// </summary>
		public bool IsFinishPage { get; set; }

		public event PageEventHandler CloseFromNext;
		public event EventHandler ShowFromNext;
		public event EventHandler ShowFromBack;

		internal void OnCloseFromNext(PageEventArgs e)
		{
			CloseFromNext?.Invoke(this, e);
		}

		internal void OnShowFromNext()
		{
			ShowFromNext?.Invoke(this, EventArgs.Empty);
		}

		internal void OnShowFromBack()
		{
			ShowFromBack?.Invoke(this, EventArgs.Empty);
		}
	}
}
