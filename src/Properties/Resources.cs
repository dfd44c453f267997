namespace License.Properties
{
    /// <summary>
    /// The resources class of the library, as the resource designer writes it for Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("License.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap FensaTix_blue_on_white_large_corner
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("FensaTix_blue_on_white_large_corner"); }
        }
    }
}
