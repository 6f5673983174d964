namespace Gui.Wizard
{
	/// <summary>
	/// Uses the usual sender-plus-arguments event signature for page events.
	/// </summary>
	public delegate void PageEventHandler(object sender, PageEventArgs e);
}
