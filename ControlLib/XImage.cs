using System.Drawing;
using System.IO;

namespace ControlLib
{
    /// <summary>
    /// An image of ImageMap's cache, loaded from its file.
    /// </summary>
    public class XImage
    {
        public string ImagePath;
        public Image Image;

        public XImage(string imagePath)
        {
            ImagePath = imagePath;
            Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(imagePath)));
        }
    }
}
