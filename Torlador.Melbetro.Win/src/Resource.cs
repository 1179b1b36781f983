using System.Drawing;

namespace Torlador.Melbetro.Win
{
    /// <summary>
    /// The part's two images (FormWait's background, FieldSetControl's add button). The images are
    /// not in the part: blank placeholders of their sizes, bg a plain dark fill under FormWait's
    /// white text.
    /// </summary>
    internal static class Resource
    {
        internal static Bitmap bg
        {
            get
            {
                var image = new Bitmap(400, 124);
                using (var g = Graphics.FromImage(image))
                    g.Clear(Color.DimGray);
                return image;
            }
        }

        internal static Bitmap btnAdd
        {
            get { return new Bitmap(16, 16); }
        }
    }
}
