using System;
using System.Drawing;
using System.Windows.Forms;
using MWLib;
using Button = System.Windows.Forms.Button;

namespace ControlLib.ProgramInterfaces
{
    /// <summary>
    /// On-screen keyboard of the programming window: while recording, a click on a key records its press and
    /// release; a modifier key (Ctrl, Shift, Alt, Win) stays pressed until the next other key.
    /// </summary>
    public class OnScreenKeyboard : Form
    {
        /// <summary>True while the programming window records keys: only then are clicks recorded.</summary>
        public bool keyboardhookenabled;

        private readonly ProgInterface_3 owner;
        private readonly System.Collections.Generic.List<Button> heldModifiers = new System.Collections.Generic.List<Button>();

        private static readonly int[][] rows =
        {
            new int[] { 1, 59, 60, 61, 62, 63, 64, 65, 66, 67, 68, 87, 88 },
            new int[] { 41, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 210, 199, 201 },
            new int[] { 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 43, 211, 207, 209 },
            new int[] { 58, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 28 },
            new int[] { 42, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 200 },
            new int[] { 29, 219, 56, 57, 184, 220, 221, 157, 203, 208, 205 }
        };

        private static readonly int[] modifiers = { 29, 42, 54, 56, 157, 184, 219, 220 };

        public OnScreenKeyboard(ProgInterface_3 owner)
        {
            this.owner = owner;
            owner.FormClosed += delegate { Close(); };
            Text = "On Screen Keyboard Entry";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            Font = new Font("Arial", 7.5f);

            const int keySize = 34;
            int width = 0;
            for (int r = 0; r < rows.Length; r++)
            {
                int x = 4;
                foreach (int sc in rows[r])
                {
                    Button b = new Button();
                    b.Text = MW.scantochar[sc];
                    b.Tag = sc;
                    b.Size = new Size(sc == 57 ? keySize * 4 : keySize + (MW.scantochar[sc].Length > 2 ? 14 : 0), keySize - 6);
                    b.Location = new Point(x, 4 + r * (keySize - 4));
                    b.TabStop = false;
                    b.Click += new EventHandler(key_Click);
                    Controls.Add(b);
                    x += b.Width + 2;
                }
                width = Math.Max(width, x);
            }
            ClientSize = new Size(width + 2, 8 + rows.Length * (keySize - 4));
        }

        private void key_Click(object sender, EventArgs e)
        {
            if (!keyboardhookenabled)
                return;

            Button b = (Button)sender;
            int sc = (int)b.Tag;
            if (Array.IndexOf(modifiers, sc) >= 0)
            {
                if (heldModifiers.Contains(b))
                {
                    owner.SoftKeyboardGlobalHook_KeyEvent(sc, 0);
                    heldModifiers.Remove(b);
                    b.BackColor = SystemColors.Control;
                }
                else
                {
                    owner.SoftKeyboardGlobalHook_KeyEvent(sc, 1);
                    heldModifiers.Add(b);
                    b.BackColor = Color.LightSkyBlue;
                }
                return;
            }

            owner.SoftKeyboardGlobalHook_KeyEvent(sc, 1);
            owner.SoftKeyboardGlobalHook_KeyEvent(sc, 0);
            for (int i = heldModifiers.Count - 1; i >= 0; i--)
            {
                owner.SoftKeyboardGlobalHook_KeyEvent((int)heldModifiers[i].Tag, 0);
                heldModifiers[i].BackColor = SystemColors.Control;
            }
            heldModifiers.Clear();
        }
    }
}
