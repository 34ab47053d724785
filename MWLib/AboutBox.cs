using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace MWLib
{
		/// <summary>
		/// About dialog: product, version, company and further information (AppMoreInfo).
		/// </summary>
		public class AboutBox : Form
		{
				private Label labelProductName;
				private Label labelVersion;
				private Label labelCompanyName;
				private TextBox textBoxDescription;
				private System.Windows.Forms.Button okButton;

				public AboutBox()
				{
						InitializeComponent();
						Text = "About " + MW.APPNAME;
						labelProductName.Text = MW.APPNAME;
						labelVersion.Text = "Version " + MW.APPVERSION;
						labelCompanyName.Text = MW.COMPANYNAME;
						textBoxDescription.Text = AssemblyDescription;
				}

				/// <summary>
				/// Text of the description box; callers append their information to it.
				/// </summary>
				public string AppMoreInfo
				{
						get { return textBoxDescription.Text; }
						set { textBoxDescription.Text = value; }
				}

				protected override void OnLoad(EventArgs e)
				{
						// a hidden owner (the tray's FormMain) is nothing to centre on
						if (Owner == null || !Owner.Visible)
								StartPosition = FormStartPosition.CenterScreen;
						base.OnLoad(e);
				}

				private static string AssemblyDescription
				{
						get
						{
								Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
								object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
								if (attributes.Length == 0) return "";
								return ((AssemblyDescriptionAttribute)attributes[0]).Description;
						}
				}

				private void InitializeComponent()
				{
						labelProductName = new Label();
						labelVersion = new Label();
						labelCompanyName = new Label();
						textBoxDescription = new TextBox();
						okButton = new System.Windows.Forms.Button();
						SuspendLayout();

						labelProductName.AutoSize = true;
						labelProductName.Font = new Font(Font.FontFamily, 10f, FontStyle.Bold);
						labelProductName.Location = new Point(12, 12);
						labelProductName.Name = "labelProductName";

						labelVersion.AutoSize = true;
						labelVersion.Location = new Point(12, 40);
						labelVersion.Name = "labelVersion";

						labelCompanyName.AutoSize = true;
						labelCompanyName.Location = new Point(12, 62);
						labelCompanyName.Name = "labelCompanyName";

						textBoxDescription.Location = new Point(12, 88);
						textBoxDescription.Size = new Size(396, 150);
						textBoxDescription.Multiline = true;
						textBoxDescription.ReadOnly = true;
						textBoxDescription.ScrollBars = ScrollBars.Both;
						textBoxDescription.TabStop = false;
						textBoxDescription.Name = "textBoxDescription";

						okButton.DialogResult = DialogResult.OK;
						okButton.Location = new Point(333, 248);
						okButton.Size = new Size(75, 23);
						okButton.Text = "&OK";
						okButton.Name = "okButton";

						AcceptButton = okButton;
						CancelButton = okButton;
						ClientSize = new Size(420, 283);
						Controls.Add(labelProductName);
						Controls.Add(labelVersion);
						Controls.Add(labelCompanyName);
						Controls.Add(textBoxDescription);
						Controls.Add(okButton);
						FormBorderStyle = FormBorderStyle.FixedDialog;
						MaximizeBox = false;
						MinimizeBox = false;
						ShowInTaskbar = false;
						StartPosition = FormStartPosition.CenterParent;
						Name = "AboutBox";
						ResumeLayout(false);
						PerformLayout();
				}
		}
}
