namespace GarlaVik.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The program's images, read from Resources.resx (written by hand in the style of a
    /// generated resource class).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager myResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (myResourceManager == null)
                    myResourceManager = new ResourceManager("GarlaVik.Properties.Resources", typeof(Resources).Assembly);
                return myResourceManager;
            }
        }

        internal static Bitmap StatusAnnotations_Complete_and_ok_32xMD => (Bitmap)ResourceManager.GetObject("StatusAnnotations_Complete_and_ok_32xMD");

        internal static Bitmap StatusAnnotations_Critical_16xLG_color => (Bitmap)ResourceManager.GetObject("StatusAnnotations_Critical_16xLG_color");

        internal static Bitmap StatusAnnotations_Critical_32xMD => (Bitmap)ResourceManager.GetObject("StatusAnnotations_Critical_32xMD");

        internal static Bitmap action_Cancel_16xLG => (Bitmap)ResourceManager.GetObject("action_Cancel_16xLG");

        internal static Bitmap action_add_16xLG => (Bitmap)ResourceManager.GetObject("action_add_16xLG");

        internal static Bitmap gear_16xLG => (Bitmap)ResourceManager.GetObject("gear_16xLG");
    }
}
