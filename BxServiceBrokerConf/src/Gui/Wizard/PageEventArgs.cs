using System;

namespace Gui.Wizard
{
    /// <summary>
    /// Page is the page the wizard goes to after CloseFromNext. A handler that sets it to its own
    /// page keeps the wizard there.
    /// </summary>
    public class PageEventArgs : EventArgs
    {
        public WizardPage Page;

        public PageEventArgs(WizardPage page)
        {
            Page = page;
        }
    }
}
