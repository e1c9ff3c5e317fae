using System.Drawing;

namespace ZalreTix.Properties
{
    /// <summary>
    /// The SDK's images. The purchase dialog's hidden close image is a blank placeholder.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap ImageC
        {
            get { return new Bitmap(32, 32); }
        }
    }
}
