using System.Drawing.Drawing2D;

namespace ControlLib
{
    /// <summary>
    /// One clickable region of the device picture shown by ImageMap: the control's CID and its outline.
    /// </summary>
    public class ButtonLayout
    {
        public int CID;
        public GraphicsPath PathData;
    }
}
