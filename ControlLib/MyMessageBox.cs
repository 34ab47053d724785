using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Message box with up to four buttons of free captions (an empty caption hides that button), optionally
    /// with a list to choose from or a text to enter. ShowBox returns the number (1-4) of the clicked button
    /// as text, or null when the box is closed without a button.
    /// </summary>
    public class MyMessageBox : Form
    {
        private Label labelText;
        private ComboBox comboBoxChoice;
        private TextBox textBoxInput;
        private string result;

        private MyMessageBox(string text, string caption, string[] captions, int defaultButton, List<string> choices, string choice, string inputText)
        {
            const int margin = 12;
            const int buttonWidth = 100;
            const int buttonHeight = 25;
            const int boxWidth = 440;

            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Font = new Font("Arial", 8.25f);

            labelText = new Label();
            labelText.Location = new Point(margin, margin);
            labelText.Text = text;
            labelText.Size = new Size(boxWidth - 2 * margin, TextRenderer.MeasureText(text, Font, new Size(boxWidth - 2 * margin, 0), TextFormatFlags.WordBreak).Height);
            Controls.Add(labelText);
            int y = margin + labelText.Height + margin;

            if (choices != null)
            {
                comboBoxChoice = new ComboBox();
                comboBoxChoice.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBoxChoice.Location = new Point(margin, y);
                comboBoxChoice.Width = boxWidth - 2 * margin;
                comboBoxChoice.Items.AddRange(choices.ToArray());
                comboBoxChoice.SelectedIndex = choices.IndexOf(choice);
                if (comboBoxChoice.SelectedIndex < 0 && choices.Count > 0)
                    comboBoxChoice.SelectedIndex = 0;
                Controls.Add(comboBoxChoice);
                y += comboBoxChoice.Height + margin;
            }
            else if (inputText != null)
            {
                textBoxInput = new TextBox();
                textBoxInput.Location = new Point(margin, y);
                textBoxInput.Width = boxWidth - 2 * margin;
                textBoxInput.Text = inputText;
                Controls.Add(textBoxInput);
                y += textBoxInput.Height + margin;
            }

            List<Button> shown = new List<Button>();
            int x = boxWidth - margin;
            for (int i = captions.Length - 1; i >= 0; i--)
            {
                if (String.IsNullOrEmpty(captions[i]))
                    continue;
                Button b = new Button();
                b.Text = captions[i].Trim();
                b.Tag = (i + 1).ToString();
                b.Size = new Size(buttonWidth, buttonHeight);
                x -= buttonWidth;
                b.Location = new Point(x, y);
                x -= 6;
                b.Click += new EventHandler(button_Click);
                shown.Insert(0, b);
                Controls.Add(b);
            }

            ClientSize = new Size(boxWidth, y + buttonHeight + margin);

            if (shown.Count > 0)
            {
                Button def = shown[defaultButton >= 0 && defaultButton < shown.Count ? defaultButton : 0];
                AcceptButton = def;
                ActiveControl = (Control)comboBoxChoice ?? (Control)textBoxInput ?? def;
            }
        }

        private void button_Click(object sender, EventArgs e)
        {
            result = (string)((Button)sender).Tag;
            Close();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private static string Show(MyMessageBox box, ref string value)
        {
            using (box)
            {
                box.ShowDialog();
                if (box.result != null)
                {
                    if (box.comboBoxChoice != null && box.comboBoxChoice.SelectedItem != null)
                        value = (string)box.comboBoxChoice.SelectedItem;
                    else if (box.textBoxInput != null)
                        value = box.textBoxInput.Text;
                }
                return box.result;
            }
        }

        /// <summary>Shows text with buttons b1..b4; the first shown button is the default.</summary>
        public static string ShowBox(string text, string caption, string b1, string b2, string b3, string b4)
        {
            return ShowBox(text, caption, b1, b2, b3, b4, 0);
        }

        /// <summary>Shows text with buttons b1..b4; defaultButton is the index (from 0) among the shown buttons.</summary>
        public static string ShowBox(string text, string caption, string b1, string b2, string b3, string b4, int defaultButton)
        {
            string none = null;
            return Show(new MyMessageBox(text, caption, new string[] { b1, b2, b3, b4 }, defaultButton, null, null, null), ref none);
        }

        /// <summary>Shows text, a list of choices (choice preselected) and buttons; choice receives the selected item when a button is clicked.</summary>
        public static string ShowBox(string text, string caption, string b1, string b2, string b3, string b4, List<string> choices, ref string choice)
        {
            return Show(new MyMessageBox(text, caption, new string[] { b1, b2, b3, b4 }, 0, choices, choice, null), ref choice);
        }

        /// <summary>Shows text, a text box filled with defaultText and buttons; input receives the entered text when a button is clicked.</summary>
        public static string ShowBox(string text, string caption, string b1, string b2, string b3, string b4, string defaultText, ref string input)
        {
            return Show(new MyMessageBox(text, caption, new string[] { b1, b2, b3, b4 }, 0, null, null, defaultText ?? ""), ref input);
        }
    }
}
