using System.Drawing;

namespace ControlLib
{
    /// <summary>
    /// The legend of one key (up to 3 text lines, an image, background, border), as ImageMap prints it.
    /// </summary>
    public class Legend
    {
        public bool LabelExists;
        public bool ApplyImage;
        public bool Square;
        public bool Stretch;
        public string KeyName;
        public int KeyCapType;
        public double KeyWidth;     // mm
        public double KeyHeight;    // mm
        public Color BorderColor;
        public Color BkgColor;
        public int PenWidth;
        public int Coverage;        // percent of the key the image covers
        public int NumLines;
        public string[] Lines = new string[3];
        public Font[] Fonts = new Font[3];
        public Color[] TextColors = new Color[3];
        public ContentAlignment[] Alignments = new ContentAlignment[3];
        public Image RawImage;
    }
}
