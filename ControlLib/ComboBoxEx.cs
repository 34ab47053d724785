using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// A ComboBox that raises SelectedIndexChanging before SelectedIndexChanged; a handler that sets
    /// Cancel keeps the previous selection (and SelectedIndexChanged is not raised).
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
        private int lastIndex = -1;
        private bool reverting;

        [Category("Behavior")]
        public event CancelEventHandler SelectedIndexChanging;

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (reverting)
                return;

            if (SelectedIndex != lastIndex && SelectedIndexChanging != null)
            {
                CancelEventArgs ce = new CancelEventArgs();
                SelectedIndexChanging(this, ce);
                if (ce.Cancel)
                {
                    reverting = true;
                    SelectedIndex = lastIndex < Items.Count ? lastIndex : -1;
                    reverting = false;
                    return;
                }
            }
            lastIndex = SelectedIndex;
            base.OnSelectedIndexChanged(e);
        }
    }
}
