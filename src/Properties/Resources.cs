using System.Drawing;

namespace AstralGamingMat.Properties
{
    /// <summary>
    /// The images embedded in the exe from the Resources folder, by file name without ".png".
    /// </summary>
    internal static class Resources
    {
        public static Bitmap GetImage(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("AstralGamingMat.Resources." + name + ".png"));
        }
    }
}
