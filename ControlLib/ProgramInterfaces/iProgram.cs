using System.Drawing;
using MWLib;

namespace ControlLib.ProgramInterfaces
{
    /// <summary>
    /// What MainGUI sets and reads on an open key-programming window (ProgInterface_N).
    /// </summary>
    public interface iProgram
    {
        string ButtonName { get; set; }
        string DevName { get; set; }
        Font P_Font { get; set; }
        Layer P_Layer { get; set; }
        App P_App { get; set; }
        Macro Mac_press { get; set; }
        Macro Mac_release { get; set; }
        Point P_Location { get; }
        Size P_Size { get; }
        RecordingMode RecordMode { get; }

        void FormClose();
        void FormFocus();
        void RefreshInfo();
        void InitialSelectRow();
    }
}
