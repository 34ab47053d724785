using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ControlLib;
using ControlLib.ProgramInterfaces;
using MWLib;
using Xunit;
using Button = System.Windows.Forms.Button;
using Timer = System.Windows.Forms.Timer;

namespace MacroWorks.Tests
{
	public class ControlLibTests
	{
		static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		// ImageMap with one key region (CID 7) at 10,10 30x20, as MainGUI.DrawShape adds it
		static ImageMap KeyMap()
		{
			ImageMap im = new ImageMap();
			im.Size = new Size(100, 100);
			im.SizeMode = PictureBoxSizeMode.Zoom;
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(new RectangleF(10, 10, 30, 20));
			im.DeviceLayout.Add(new ButtonLayout() { CID = 7, PathData = path });
			return im;
		}

		// the programming window as MainGUI.OpenProgInterface opens it, shown
		static Form Open(Macro press, GUIMode mode, RecordingMode lastRecMode)
		{
			List<Macro> macros = new List<Macro>();
			if (press != null)
				macros.Add(press);
			Form pi = new ProgInterface_3("XK-24", "Button 1", new Layer(), new App(), macros, press, null, mode, lastRecMode);
			pi.Show();
			return pi;
		}

		// Record, then the keys clicked on the on-screen keyboard (its buttons are tagged with their scan codes)
		static void RecordKeys(Form pi, params int[] scancodes)
		{
			Find<Button>(pi, "btnRecord").PerformClick();
			Find<Button>(pi, "buttonOSK").PerformClick();
			foreach (int sc in scancodes)
				pi.OwnedForms[0].Controls.OfType<Button>().First(b => (int)b.Tag == sc).PerformClick();
		}

		static void WhenShown(Action<Form> act)
		{
			Timer t = new Timer() { Interval = 50 };
			t.Tick += delegate
			{
				Form box = Application.OpenForms.OfType<MyMessageBox>().FirstOrDefault();
				if (box != null && box.Visible)
				{
					t.Dispose();
					act(box);
				}
			};
			t.Start();
		}

		static void Click(Form box, string caption)
		{
			box.Controls.OfType<Button>().First(b => b.Text == caption).PerformClick();
		}

		[Fact]
		public void ImageMap_ClickRaisesRegionClickWithTheCidOfTheKeyUnderTheMouse()
		{
			ImageMap im = KeyMap();
			Control pb = im.Controls[0];
			List<string> clicks = new List<string>();
			im.RegionClick += (cid, button) => clicks.Add(cid + ":" + button);
			// the mouse moves to the point, then clicks (the picture box's handlers, as a mouse raises them)
			Action<int, int, MouseButtons> click = (x, y, b) =>
			{
				typeof(ImageMap).GetMethod("pictureBox_MouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(im, new object[] { pb, new MouseEventArgs(MouseButtons.None, 0, x, y, 0) });
				typeof(ImageMap).GetMethod("pictureBox_MouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(im, new object[] { pb, new MouseEventArgs(b, 1, x, y, 0) });
			};
			click(20, 20, MouseButtons.Left);
			click(39, 29, MouseButtons.Right);
			click(60, 60, MouseButtons.Left);
			Assert.Equal(new[] { "7:0", "7:2", "-1:0" }, clicks);
		}

		[Fact]
		public void ImageMap_PaintsASelectedKeyBlueAndABlockedKeyBlack()
		{
			ImageMap im = KeyMap();
			bool selected = false, blocked = false;
			im.RegionPaint += delegate (int cid, ref string type, ref SortedDictionary<string, string> lib,
				ref List<Macro> sw, ref List<Macro> hs, ref List<Macro> hd, ref SortedList<int, bool> mk, ref SortedList<int, bool> mkh,
				ref bool open, ref bool pressed, ref bool virt, ref bool sel, ref bool restricted, ref bool blk, ref bool blkHW,
				ref string layer, ref string app, ref int rotate, ref Legend legend)
			{
				type = "button";
				sel = selected;
				blk = blocked;
			};
			Func<int, int, Color> pixel = (x, y) =>
			{
				using (Bitmap bmp = new Bitmap(100, 100))
				{
					im.Controls[0].DrawToBitmap(bmp, new Rectangle(0, 0, 100, 100));
					return bmp.GetPixel(x, y);
				}
			};
			Color back = pixel(25, 20);
			selected = true;
			Color sel = pixel(25, 20);
			Assert.True(sel.B > sel.R + 60 && sel.B > sel.G + 60, "selected key: " + sel + " on " + back);
			Assert.Equal(back, pixel(60, 60));
			selected = false;
			blocked = true;
			Assert.Equal(Color.Black.ToArgb(), pixel(25, 20).ToArgb());
		}

		[Fact]
		public void ProgInterface_RecordedKeysTextAndShortcutBecomeTheSavedMacros()
		{
			iProgram saved = null;
			Form pibase = Open(null, GUIMode.Software, RecordingMode.KeyCapture);
			using (pibase)
			{
				pibase.GetType().GetEvent("MacroSavedEvent").AddEventHandler(pibase, new EventHandler((s, e) => saved = (iProgram)s));
				TabControl tabs = Find<TabControl>(pibase, "tabControlMacroType");

				RecordKeys(pibase, 30, 48);

				tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(t => t.Text == "Text");
				Find<TextBox>(pibase, "textBoxTextMode").Text = "Hi";

				DataGridView gridRelease = Find<DataGridView>(pibase, "gridRelease");
				pibase.ActiveControl = gridRelease;	// a click into the release grid
				gridRelease.CurrentCell = gridRelease[1, 0];
				tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(t => t.Text == "Shortcut");
				Find<TextBox>(pibase, "textBoxShortcut").Text = "C:\\Windows\\notepad.exe";

				Find<Button>(pibase, "buttonSave").PerformClick();
			}
			Assert.Same(pibase, saved);
			Assert.Equal(new[] { "Keys[a↓a↑b↓b↑]", "Text[Hi]" }, saved.Mac_press.MacroElements.Select(m => m.Description));
			Assert.Equal(new[] { 30, 1, 30, 0, 48, 1, 48, 0 }, saved.Mac_press.MacroElements[0].ScanCodes.SelectMany(sc => sc));
			Assert.Equal(MacroState.Pressed, saved.Mac_press.MacroState);
			MacroElement shortcut = saved.Mac_release.MacroElements.Single();
			Assert.True(shortcut.isShortcutMacro);
			Assert.Equal("C:\\Windows\\notepad.exe", shortcut.ShortcutPath);
			Assert.Equal(MacroState.Released, saved.Mac_release.MacroState);
		}

		[Fact]
		public void ProgInterface_RecordsDelaysBetweenKeys_OrSplitsTheLastReleasesIntoTheReleaseMacro()
		{
			using (Form pi = Open(null, GUIMode.Software, RecordingMode.KeyCapture))
			{
				Find<RadioButton>(pi, "rbRecordDelays").Checked = true;
				Find<NumericUpDown>(pi, "numericUpDownDelay").Value = 50;
				RecordKeys(pi, 30, 48);
				Assert.Equal(new[] { "Keys[a↓]", "Delay[50]", "Keys[a↑]", "Delay[50]", "Keys[b↓]", "Delay[50]", "Keys[b↑]" },
					((iProgram)pi).Mac_press.MacroElements.Select(m => m.Description));
				// the delay function that MainGUI.SaveMacros looks for
				ScripletFunc delay = ((iProgram)pi).Mac_press.MacroElements[1].Functions.Single();
				Assert.Equal("insertDelay 50", delay.FuncName + " " + delay.FuncParams.Single().ParamVal);
			}
			using (Form pi = Open(null, GUIMode.Software, RecordingMode.KeyCapture))
			{
				Find<CheckBox>(pi, "checkBoxMakeBreak").Checked = true;
				RecordKeys(pi, 30, 48);
				Assert.Equal("Keys[a↓a↑b↓]", ((iProgram)pi).Mac_press.MacroElements.Single().Description);
				Assert.Equal("Keys[b↑]", ((iProgram)pi).Mac_release.MacroElements.Single().Description);
			}
		}

		[Fact]
		public void ProgInterface_StartsOnTheTabOfTheLastRecordingMode()
		{
			Func<RecordingMode, string> tab = rec =>
			{
				using (Form pi = Open(null, GUIMode.Software, rec))
					return Find<TabControl>(pi, "tabControlMacroType").SelectedTab.Text;
			};
			Assert.Equal("Shortcut", tab(RecordingMode.Shortcut));
			Assert.Equal("Text", tab(RecordingMode.Unknown));
		}

		[Fact]
		public void ProgInterface_DeleteRemovesTheSelectedRowsElementFromItsCopyOfTheMacro()
		{
			Macro press = new Macro();
			foreach (string t in new[] { "one", "two" })
				press.MacroElements.Add(new MacroElement() { isTextMacro = true, Text = t, Description = "Text[" + t + "]" });
			using (Form pi = Open(press, GUIMode.Software, RecordingMode.Text))
			{
				DataGridView gridPress = Find<DataGridView>(pi, "gridPress");
				gridPress.CurrentCell = gridPress[1, 0];
				Find<Button>(pi, "buttonDelSelected").PerformClick();

				Assert.Equal(new[] { "Text[two]" }, ((iProgram)pi).Mac_press.MacroElements.Select(m => m.Description));
				Assert.Equal(2, gridPress.RowCount);
				// the key keeps its macro until Save (Cancel drops the change)
				Assert.Equal(2, press.MacroElements.Count);
			}
		}

		[Fact]
		public void ProgInterface_TextBoxChangesTheRowAfterAClickOnItsTypeCellOrOnTheOtherGrid()
		{
			Macro press = new Macro();
			press.MacroElements.Add(new MacroElement() { isTextMacro = true, Text = "one", Description = "Text[one]" });
			using (Form pi = Open(press, GUIMode.Software, RecordingMode.Text))
			{
				TextBox text = Find<TextBox>(pi, "textBoxTextMode");
				DataGridView gridPress = Find<DataGridView>(pi, "gridPress");
				DataGridView gridRelease = Find<DataGridView>(pi, "gridRelease");
				// a mouse click on a cell, as the grid gets it
				MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
				Action<DataGridView, int, int> click = (grid, col, row) =>
				{
					Rectangle r = grid.GetCellDisplayRectangle(col, row, false);
					pi.ActiveControl = grid;
					mouseDown.Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, r.X + 2, r.Y + 2, 0) });
				};
				Action<string> type = s => { pi.ActiveControl = text; text.Text = s; };

				click(gridPress, 0, 0);		// the Type cell of "one"
				type("two");
				click(gridPress, 1, 1);		// the press grid, then the release grid
				click(gridRelease, 1, 0);
				type("three");

				Assert.Equal("Text[two]", ((iProgram)pi).Mac_press.MacroElements.Single().Description);
				Assert.Equal("Text[three]", ((iProgram)pi).Mac_release.MacroElements.Single().Description);
			}
		}

		[Fact]
		public void ProgInterface_OnScreenKeyboardAddsKeysAfterThoseRecorded()
		{
			using (Form pi = Open(null, GUIMode.Software, RecordingMode.KeyCapture))
			{
				RecordKeys(pi, 30);
				Button osk = Find<Button>(pi, "buttonOSK");
				pi.ActiveControl = osk;	// a click on the on-screen keyboard's button
				osk.PerformClick();
				pi.OwnedForms[0].Controls.OfType<Button>().First(b => (int)b.Tag == 48).PerformClick();
				Assert.Equal("Keys[a↓a↑b↓b↑]", ((iProgram)pi).Mac_press.MacroElements.Single().Description);
			}
		}

		[Fact]
		public void MyMessageBox_ShowBoxReturnsTheNumberOfTheClickedButton()
		{
			WhenShown(box => Click(box, "E&xit"));
			Assert.Equal("3", MyMessageBox.ShowBox("Are you sure you want to exit?", "Confirm Exit", "", "", "E&xit", "&Cancel"));
		}

		[Fact]
		public void MyMessageBox_ChoiceOrInputComesBackOnlyWithAButton()
		{
			string choice = "PID 1", input = "old";
			WhenShown(box =>
			{
				box.Controls.OfType<ComboBox>().Single().SelectedIndex = 1;
				Click(box, "&OK");
			});
			Assert.Equal("3", MyMessageBox.ShowBox("Convert to", "Change PID & Endpoints", "", "", "&OK", "&Cancel", new List<string>() { "PID 1", "PID 2" }, ref choice));
			Assert.Equal("PID 2", choice);
			WhenShown(box =>
			{
				box.Controls.OfType<TextBox>().Single().Text = "new";
				box.Close();
			});
			Assert.Null(MyMessageBox.ShowBox("Name", "MacroWorks 3.1", "", "", "&OK", "&Cancel", "old", ref input));
			Assert.Equal("old", input);
		}
	}
}
