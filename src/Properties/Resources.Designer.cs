namespace Packing_Tool.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Packing_Tool.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap alpha => (global::System.Drawing.Bitmap)ResourceManager.GetObject("alpha");

        internal static global::System.Drawing.Bitmap credits2 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("credits2");

        internal static global::System.Drawing.Bitmap MainLogo => (global::System.Drawing.Bitmap)ResourceManager.GetObject("MainLogo");
    }
}
