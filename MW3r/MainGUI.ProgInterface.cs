/*
 * Manages the macro programming window and the image-map events that lead to it or sit beside it.
 * OpenProgInterface opens a window for a device button, retargets the open window to another
 * button, or closes it, and ProgInterfaceClosed undoes the open-window flags when the form closes.
 * All of this runs through state shared across the partial class: fm, xd, scope_active, guimode,
 * programming and the remembered window size, location and record mode. The region handlers
 * resolve grouped MultiKey buttons to one master button before opening the window, the legend
 * editor or a tooltip. A shortcut dropped on a key is added as a macro element.
 */
using ControlLib;
using MWLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using Button = System.Windows.Forms.Button;
using Clipboard = System.Windows.Forms.Clipboard;
using Color = System.Drawing.Color;
using ComboBox = System.Windows.Forms.ComboBox;
using DataGridView = System.Windows.Forms.DataGridView;
using Font = System.Drawing.Font;
using PictureBox = System.Windows.Forms.PictureBox;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using static MWLib.Util;
using static MWLib.MW;
using ControlLib.ProgramInterfaces;


namespace MW3r
{

	public partial class MainGUI : Form
	{
		/// <summary>
		/// Toggles the programming window for a button. Nothing happens in the labels or unitdata
		/// views. In the macro list view the window opens only when openedFromMacroList is set;
		/// otherwise only the list's button handling runs. With no window open, one is created. If
		/// the window shows the same button, it saves and closes. If it shows another button, it
		/// saves that button's edits and retargets to this button.
		/// </summary>
		public static void OpenProgInterface(int btnCID)
		{
			// Cleared on every call so that a value left over from an earlier macro-list open does
			// not reach this one.
			macroListCell = null;
			macroListRow = -1;

			if ((fm.ActiveView == TabView.labels) || (fm.ActiveView == TabView.unitdata))
				return;

			if (fm.ActiveView == TabView.macrolist)
			{
				// One-shot flag: it is consumed here, and the current grid cell and row are kept
				// for the window to use.
				if (openedFromMacroList == true)
				{
					macroListCell = fm.dgwList.CurrentCell;
					openedFromMacroList = false;
					macroListRow = fm.dgwList.CurrentCell.RowIndex;
				}
				else
				{
					// HandleButtonsForListView acts on selected buttons, so the target is selected
					// for the call and then returned to its earlier state. This path returns
					// without opening a window.
					XKButton xkbtn = xd.GetXKButton((ushort)btnCID);
					bool isSelected = false;

					// Ensure the target button is selected
					if (!xkbtn.Selected)
					{
						xkbtn.Selected = true;
						isSelected = true;
					}

					fm.HandleButtonsForListView();

					// Set the selection back to original state if it was not selected
					if (isSelected)
					{
						xkbtn.Selected = false;
					}
					return;
				}
			}

			fm.SetMouseCursor(fm, Cursors.WaitCursor);
			XKButton b = xd.GetXKButton((ushort)btnCID);
			// The full macro list plus the pressed and released macros for the active app and
			// layer; these are what the window edits.
			List<Macro> MacroList = MW.GetMacroForScope(b, guimode);
			Macro Mac_press = MW.GetMacroForScope(b, guimode, scope_active.app, scope_active.layer, MacroState.pressed);
			Macro Mac_release = MW.GetMacroForScope(b, guimode, scope_active.app, scope_active.layer, MacroState.released);

			if (programming == false)
			{
				// A null type means no interface matches this button's GUI value, and nothing
				// opens. When it is not null, the type is used below to hook MacroSavedEvent by
				// reflection on the created form.
				var type = GetProgInterface(b.GUI.ToString());

				if (type != null)
				{
					Form pibase = (Form)new ProgInterface_3(xd.DeviceName, b.Name, scope_active.layer, scope_active.app, MacroList, Mac_press, Mac_release, guimode, LastRecMode);


					// A 0×0 remembered size means no window has been closed with a kept size yet,
					// so 581×491 is used before SetProgramUISize adjusts it.
					if (MacroWindLastSize.Width == 0 && MacroWindLastSize.Height == 0)
					{
						pibase.Width = 581;
						pibase.Height = 491;
					}

					pibase.Size = SetProgramUISize(pibase.Size);
					progfrmwidth = pibase.Width;

					// Manual start position is needed, or Windows ignores the Location set from
					// SetProgramUILoc.
					pibase.StartPosition = FormStartPosition.Manual;
					pibase.Location = SetProgramUILoc();

					pibase.Show(fm);
					pibase.FormClosed += new FormClosedEventHandler(ProgInterfaceClosed);
					type.GetEvent("MacroSavedEvent").AddEventHandler(pibase, new EventHandler(MacroSavedEventHandler));

					// These flags decide the next call's branch: while programming is true, a
					// click saves, closes or retargets instead of creating a second window.
					programming = true;
					FormMain.IsProgramming = true;
					b.ProgWndOpen = true;
				}
			}
			else
			{
				iProgram currPI_Temp = fm.GetCurrProgInterface(b.GUI.ToString());

				// Clicking the button whose window is open acts as a toggle. Edits are saved only
				// when either macro differs from the stored one for the active scope, and then the
				// window closes.
				if ((currPI_Temp != null) && ((currPI_Temp.ButtonName == b.Name)))
				{
					if (!(MW.CompareMacros(currPI_Temp.Mac_press, Mac_press) && MW.CompareMacros(currPI_Temp.Mac_release, Mac_release)))
					{
						SaveMacros(currPI_Temp);
					}
					currPI_Temp.FormClose();
				}
				else if ((currPI_Temp != null) && ((currPI_Temp.ButtonName != b.Name)))
				{
					// The window's macros are compared with the stored macros of the button it was
					// showing, not the newly clicked one, so that button's unsaved edits are kept
					// before the window is reused.
					XKButton PI_btn = xd.GetXKButton(currPI_Temp.ButtonName);
					Macro PI_Mac_press = MW.GetMacroForScope(PI_btn, guimode, scope_active.app, scope_active.layer, MacroState.pressed);
					Macro PI_Mac_release = MW.GetMacroForScope(PI_btn, guimode, scope_active.app, scope_active.layer, MacroState.released);

					PI_btn.ProgWndOpen = false;
					b.ProgWndOpen = true;

					// The same ProgWndOpen flags are also set on the matching device in
					// FormMain.XKdevices, so both button objects agree on which one has the
					// window.
					XKDevice dev = FormMain.XKdevices.GetXKDevice(xd.PID, xd.UID, xd.DevID);
					if (dev != null)
					{
						dev.GetXKButton(b.CID).ProgWndOpen = true;
						dev.GetXKButton(PI_btn.CID).ProgWndOpen = false;
					}

					if (!(MW.CompareMacros(currPI_Temp.Mac_press, PI_Mac_press) && MW.CompareMacros(currPI_Temp.Mac_release, PI_Mac_release)))
					{
						SaveMacros(currPI_Temp);
					}
					// Loads the new button's macros into the already open window instead of
					// creating another one.
					fm.RefreshProgWndInfo(b);
					currPI_Temp.FormFocus();
				}
			}
			// Runs after both the create and the switch/close paths, so the map redraws and the
			// wait cursor set above is always reset.
			fm.ImageMapsRefresh();
			fm.SetMouseCursor(fm, Cursors.Default);
		} // OpenProgInterface()

		/// <summary>
		/// Close handler for a programming window. It clears the open flags on both button objects
		/// and the programming flags, and keeps the window's size, location and record mode for the
		/// next window OpenProgInterface creates.
		/// </summary>
		private static void ProgInterfaceClosed(object sender, FormClosedEventArgs e)
		{
			if (sender is iProgram pibase)
			{
				if (xd == null)
					return;

				XKButton b = xd.GetXKButton(pibase.ButtonName);
				b.ProgWndOpen = false;
				programming = false;
				FormMain.IsProgramming = false;

				// The location and size are kept only when X is above -32000; otherwise the
				// previous values stay.
				if (pibase.P_Location.X > -32000)
				{
					MacroWindLastLoc = pibase.P_Location;
					MacroWindLastSize = pibase.P_Size;
				}

				LastRecMode = pibase.RecordMode;

				XKDevice dev = FormMain.XKdevices.GetXKDevice(xd.PID, xd.UID, xd.DevID);
				if (dev != null)
				{
					dev.GetXKButton(b.CID).ProgWndOpen = false;
				}
			}
			// Runs even when the sender is not an iProgram or xd is null is skipped by the return
			// above, so the list view and map refresh after a normal close.
			fm.HandleButtonsForListView();
			fm.ImageMapsRefresh();
		}

		/// <summary>
		/// Returns the first owned form whose type name starts with "ProgInterface_", or null when
		/// none is open. It is used when no button is given to match on.
		/// </summary>
		private iProgram GetCurrProgInterface()
		{
			foreach (Form form in fm.OwnedForms)
			{
				if (form.GetType().Name.StartsWith("ProgInterface_"))
					return (iProgram)form;
			}
			return null;
		}

		/// <summary>
		/// Matches by the GUI id suffix. For example, intid "3" matches a form type named
		/// ProgInterface_3. It returns null when no owned form matches.
		/// </summary>
		private iProgram GetCurrProgInterface(string intid)
		{
			foreach (Form form in fm.OwnedForms)
			{
				if (form.GetType().Name.StartsWith("ProgInterface") && form.GetType().Name.EndsWith( "_" + intid))
					return (iProgram)form;
			}
			return null;
		}

		// Refresh the currently-active Programming Interface w/new selection
		private void RefreshProgWndInfo(XKButton xkbtNew)
		{
			XKButton b;
			// With a null button, the open window is refreshed for the button it already shows,
			// for example after the active layer or app changes. With a button, the window is
			// switched to that button.
			iProgram currPI_Temp = (xkbtNew != null) ? GetCurrProgInterface(xkbtNew.GUI.ToString()) : GetCurrProgInterface();

			if (currPI_Temp != null)
			{
				b = (xkbtNew != null) ? xkbtNew : xd.GetXKButton(currPI_Temp.ButtonName);

				currPI_Temp.P_Layer = scope_active.layer;
				currPI_Temp.P_App = scope_active.app;
				currPI_Temp.DevName = xd.DeviceName;
				currPI_Temp.P_Font = new Font(fontFamily, 8.25f);
				currPI_Temp.ButtonName = b.Name;


				Macro mc = MW.GetMacroForScope(b, guimode, scope_active.app, scope_active.layer, MacroState.pressed);
				Macro mc_r = MW.GetMacroForScope(b, guimode, scope_active.app, scope_active.layer, MacroState.released);
				// The window gets ObjectCopier.Clone results rather than the stored Macro objects.
				// OpenProgInterface later compares the window's macros with the stored ones
				// through CompareMacros to decide whether to save.
				currPI_Temp.Mac_press = ObjectCopier.Clone<Macro>(mc);
				currPI_Temp.Mac_release = ObjectCopier.Clone<Macro>(mc_r);

				// The scope, font and macros must all be set before RefreshInfo so the window
				// redraws with the new values.
				currPI_Temp.RefreshInfo();
				currPI_Temp.InitialSelectRow();
				currPI_Temp.FormFocus();
			}
		}


		/// <summary>
		/// Double-click on a key region. A plain key opens its window directly. A grouped key opens
		/// the window of the group's master key, and nothing opens while any key in the group is
		/// pressed. Restricted or blocked keys are ignored.
		/// </summary>
		private void IM_RegionDoubleClick(int cid)
		{
			// Captures the group token after a dash. For example, a MultiKey containing "-m3"
			// yields "m3".
			string pattern = "-(m[0-9]+)";

			if (cid > -1)
			{
				if (xd != null)
				{
					XKButton b = xd.GetXKButton((ushort)cid);
					if ((b != null) && (b.Restricted == false) && (b.Blocked == false))
					{
						if (b.MultiKey.Equals(string.Empty))
						{
							b.Selected = false;
							OpenProgInterface(b.CID);
						}
						else
						{
							bool b_larger = false;
							XKButton b_larger_btn = null;

							Match match = Regex.Match(b.MultiKey, pattern);
							if (match.Success)
							{
								string keyname = match.Groups[1].Value;
								foreach (XKButton xkbt in xd.XKControl.XKbutton)
								{
									// Group members are keys whose MultiKey contains the token
									// followed by "m-" or "-". The one with "m-", such as "m3m-",
									// is taken as the master to open. All members are deselected.
									if ((Regex.IsMatch(xkbt.MultiKey, keyname + "m-")) || (Regex.IsMatch(xkbt.MultiKey, keyname + "-")))
									{
										xkbt.Selected = false;
										if (xkbt.BS == MWLib.ButtonState.pressed)
											b_larger = true;

										if (Regex.IsMatch(xkbt.MultiKey, keyname + "m-"))
											b_larger_btn = xkbt;
									}
								}

							}

							// When no master is found, the clicked key itself is opened.
							if (b_larger == false)
								OpenProgInterface((b_larger_btn ?? b).CID);
						}
					}
				}
				// Refreshes for any non-negative cid, even when nothing was opened.
				ImageMapsRefresh();
			}
		}

		/// <summary>
		/// Searches the multikey cid lists of panel label 0 for thiscid. It returns the first cid
		/// of the list that contains it, or -1 if none does. As a side effect it sets the shared
		/// keynum to that list's index, which the caller then uses as the label slot.
		/// </summary>
		int FindFakeMasterCid(int thiscid) 
		{
			int thisset = -1;
			int homecid = -1;

			for (int i = 0; i < panellabels[0].labelexisits.Count(); i++)
			{
				if (panellabels[0].multikeycids[i].Count() > 0)
				{
					for (int j = 0; j < panellabels[0].multikeycids[i].Count(); j++)
					{
						if (panellabels[0].multikeycids[i][j] == thiscid)
						{
							thisset = (i);
							keynum = i;
							homecid = panellabels[0].multikeycids[i][0];
							break;
						}
					}
					if (thisset != -1)
						break;
				}
			}
			return homecid;
		}

		/// <summary>
		/// Opens the legend editor for a key. It first maps cid to a button index, moves to the
		/// group master when grouped, copies that slot's label data into slot 0 of
		/// currentpanellabel, sets up the key-size choices and shows LegendMaker modally.
		/// </summary>
		private void IMFull_RegionDoubleClick(int cid)
		{
			fm.SetMouseCursor(fm, Cursors.WaitCursor);
			// keynum stays 0 if no button has this cid, so the first button is used.
			keynum = 0;
			cidforlegend = cid;

			for (int i = 0; i < xd.XKControl.XKbutton.Count; i++)
			{
				if (xd.XKControl.XKbutton[i].CID == cid)
				{
					keynum = i;
					break;
				}
			}

			truelargekey = false;
			XKButton b = xd.XKControl.XKbutton[keynum];
			string pattern = "-(m[0-9]+)";
			Match match = Regex.Match(b.MultiKey, pattern);
			if (match.Success)
			{
				string keyname = match.Groups[1].Value;

				foreach (XKButton xkbt in xd.XKControl.XKbutton)
				{
					// There is no break, so if several buttons carry the master token, the last
					// one found decides keynum.
					if ((Regex.IsMatch(xkbt.MultiKey, keyname + "m-")))
					{
						for (int k = 0; k < xd.XKControl.XKbutton.Count; k++)
						{
							if (xd.XKControl.XKbutton[k] == xkbt)
							{
								keynum = k;
								truelargekey = true;
							}
						}
					}
				}
			}
			else
			{
				// Keys without a MultiKey group may still belong to a cid set in the panel labels.
				// FindFakeMasterCid then changes cidforlegend and, through its side effect,
				// keynum.
				int thiscid = FindFakeMasterCid(cid);
				if (thiscid != -1) 
				{
					cidforlegend = thiscid;
				}
			}
			if (!lprogramming)
			{
				currentpanellabel[0].labelexisits[0] = panellabels[0].labelexisits[keynum]; 

				LegendMaker._lm.LblButton.Text = xd.XKControl.XKbutton[keynum].Name;

				// A key size is chosen only for a slot with no existing label. tstr is the first
				// three MultiKey characters plus "-", so a non-empty MultiKey must have at least
				// three characters here. masterkeynum is the first button whose MultiKey equals
				// tstr exactly.
				if (currentpanellabel[0].labelexisits[0] == false)
				{
					int masterkeynum = -1;
					if (xd.XKControl.XKbutton[keynum].MultiKey != "")
					{
						int keysets = 0;
						string tstr = xd.XKControl.XKbutton[keynum].MultiKey.Substring(0, 3);
						tstr += "-";

						for (int i=0; i< xd.XKControl.XKbutton.Count; i++)
						{
							if (xd.XKControl.XKbutton[i].MultiKey == tstr)
							{
								keysets++;
								if (keysets == 1) 
								{ 
									masterkeynum = i; 
								}
							}
						}
						// Three matching buttons select the size pair at indexes 7/3. One matching
						// button selects 6/2 when it sits next to this key (index distance 1) and
						// 5/1 otherwise. An empty MultiKey selects 4/0. Any other count leaves the
						// size as it was.
						if (keysets == 3)
						{
							// Within each pair, the Nev cap takes the higher index and other caps
							// the lower one. A non-empty lastkeyname that lacks "NevWear" (for
							// Nev) or "Standard" (for other caps) flips to the other index of the
							// pair.
							if (xd.KeyCap == (int)KeyCapType.Nev)
							{
								panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[7], CultureInfo.InvariantCulture);
								panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[7], CultureInfo.InvariantCulture);
								panellabels[0].keyname[keynum] = keynames[7];
								var j = lastkeyname.IndexOf("NevWear");
								if ((lastkeyname != "") && (j == -1))
								{
									panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[3], CultureInfo.InvariantCulture);
									panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[3], CultureInfo.InvariantCulture);
									panellabels[0].keyname[keynum] = keynames[3];
								}
							}
							else
							{
								panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[3], CultureInfo.InvariantCulture);
								panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[3], CultureInfo.InvariantCulture);
								panellabels[0].keyname[keynum] = keynames[3];
								var j = lastkeyname.IndexOf("Standard");
								if ((lastkeyname != "") && (j == -1))
								{
									panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[7], CultureInfo.InvariantCulture);
									panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[7], CultureInfo.InvariantCulture);
									panellabels[0].keyname[keynum] = keynames[7];
								}
							}
						}
						else if (keysets==1)
						{
							int masterpos = Math.Abs(keynum - masterkeynum);
							if (masterpos == 1)
							{
								if (xd.KeyCap == (int)KeyCapType.Nev)
								{
									panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[6], CultureInfo.InvariantCulture);
									panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[6], CultureInfo.InvariantCulture);
									panellabels[0].keyname[keynum] = keynames[6];
									var j = lastkeyname.IndexOf("NevWear");
									if ((lastkeyname != "") && (j == -1))
									{
										panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[2], CultureInfo.InvariantCulture);
										panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[2], CultureInfo.InvariantCulture);
										panellabels[0].keyname[keynum] = keynames[2];
									}
								}
								else
								{
									panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[2], CultureInfo.InvariantCulture);
									panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[2], CultureInfo.InvariantCulture);
									panellabels[0].keyname[keynum] = keynames[2];
									var j = lastkeyname.IndexOf("Standard");
									if ((lastkeyname != "") && (j == -1))
									{
										panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[6], CultureInfo.InvariantCulture);
										panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[6], CultureInfo.InvariantCulture);
										panellabels[0].keyname[keynum] = keynames[6];
									}
								}
							}
                            else
                            {
								if (xd.KeyCap == (int)KeyCapType.Nev)
								{
									panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[5], CultureInfo.InvariantCulture);
									panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[5], CultureInfo.InvariantCulture);
									panellabels[0].keyname[keynum] = keynames[5];
									var j = lastkeyname.IndexOf("NevWear");
									if ((lastkeyname != "") && (j == -1))
									{
										panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[1], CultureInfo.InvariantCulture);
										panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[1], CultureInfo.InvariantCulture);
										panellabels[0].keyname[keynum] = keynames[1];
									}
								}
								else
								{
									panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[1], CultureInfo.InvariantCulture);
									panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[1], CultureInfo.InvariantCulture);
									panellabels[0].keyname[keynum] = keynames[1];
									var j = lastkeyname.IndexOf("Standard");
									if ((lastkeyname != "") && (j == -1))
									{
										panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[5], CultureInfo.InvariantCulture);
										panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[5], CultureInfo.InvariantCulture);
										panellabels[0].keyname[keynum] = keynames[5];
									}
								}
							}

						}
					}
					else
					{
						if (xd.KeyCap == (int)KeyCapType.Nev)
						{
							panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[4], CultureInfo.InvariantCulture);
							panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[4], CultureInfo.InvariantCulture);
							panellabels[0].keyname[keynum] = keynames[4];
							var j = lastkeyname.IndexOf("NevWear");
							if ((lastkeyname != "") && (j == -1))
                            {
								panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[0], CultureInfo.InvariantCulture);
								panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[0], CultureInfo.InvariantCulture);
								panellabels[0].keyname[keynum] = keynames[0];
							}
						}
						else
						{
							panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[0], CultureInfo.InvariantCulture);
							panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[0], CultureInfo.InvariantCulture);
							panellabels[0].keyname[keynum] = keynames[0];
							var j = lastkeyname.IndexOf("Standard");
							if ((lastkeyname != "") && (j == -1))
							{
								panellabels[0].keywidth[keynum] = Convert.ToDouble(keywidths[4], CultureInfo.InvariantCulture);
								panellabels[0].keyheight[keynum] = Convert.ToDouble(keyheights[4], CultureInfo.InvariantCulture);
								panellabels[0].keyname[keynum] = keynames[4];
							}
						}
					}
				}

				// The editor always works on slot 0 of currentpanellabel, so every field of the
				// chosen key's slot is copied there.
				currentpanellabel[0].lines[0, 0] = panellabels[0].lines[0, keynum];
				currentpanellabel[0].lines[1, 0] = panellabels[0].lines[1, keynum];
				currentpanellabel[0].lines[2, 0] = panellabels[0].lines[2, keynum];
				currentpanellabel[0].defaultcaption[0] = panellabels[0].defaultcaption[keynum];
				currentpanellabel[0].alignments[0, 0] = panellabels[0].alignments[0, keynum];
				currentpanellabel[0].alignments[1, 0] = panellabels[0].alignments[1, keynum];
				currentpanellabel[0].alignments[2, 0] = panellabels[0].alignments[2, keynum];
				currentpanellabel[0].numlines[0] = panellabels[0].numlines[keynum];
				currentpanellabel[0].fonts[0, 0] = panellabels[0].fonts[0, keynum];
				currentpanellabel[0].fonts[1, 0] = panellabels[0].fonts[1, keynum];
				currentpanellabel[0].fonts[2, 0] = panellabels[0].fonts[2, keynum];
				currentpanellabel[0].textcolors[0, 0] = panellabels[0].textcolors[0, keynum];
				currentpanellabel[0].textcolors[1, 0] = panellabels[0].textcolors[1, keynum];
				currentpanellabel[0].textcolors[2, 0] = panellabels[0].textcolors[2, keynum];
				currentpanellabel[0].bkgcolor[0] = panellabels[0].bkgcolor[keynum];
				currentpanellabel[0].bordercolor[0] = panellabels[0].bordercolor[keynum];
				currentpanellabel[0].penwidth[0] = panellabels[0].penwidth[keynum];
				currentpanellabel[0].rawimage[0] = panellabels[0].rawimage[keynum];
				currentpanellabel[0].imagepath[0] = panellabels[0].imagepath[keynum];
				currentpanellabel[0].stretch[0] = panellabels[0].stretch[keynum];
				currentpanellabel[0].square[0] = panellabels[0].square[keynum];
				currentpanellabel[0].coverage[0] = panellabels[0].coverage[keynum];
				currentpanellabel[0].buttonname[0] = panellabels[0].buttonname[keynum];
				currentpanellabel[0].keywidth[0] = panellabels[0].keywidth[keynum];
				currentpanellabel[0].keyheight[0] = panellabels[0].keyheight[keynum];
				currentpanellabel[0].keyname[0] = panellabels[0].keyname[keynum];
				currentpanellabel[0].applyimage[0] = panellabels[0].applyimage[keynum];

				LegendMaker._lm.scriptPath = xd.ScriptPath;
				LegendMaker._lm.LblDeviceName.Text = comboBoxDevice.GetItemText(comboBoxDevice.SelectedItem);

				LegendMaker._lm.maxkeys = xd.XKControl.XKbutton.Count;
				LegendMaker._lm.ignoreNextSizeChange = true;
				// ignoreNextSizeChange is set again before each combo change so that filling and
				// selecting the list does not count as the user picking a new size.
				LegendMaker._lm.comboBox1.Items.Clear();

				for (int i = 0; i < keynames.Count; i++)
				{
					LegendMaker._lm.ignoreNextSizeChange = true;
					LegendMaker._lm.comboBox1.Items.Add(keynames[i]);
				}
				int match1 = -1;
				int testval = 0;
				// Selects the first preset whose width and height both equal the key's size. While
				// scanning, it also tracks the highest number ending a "Custom" name, but only
				// among entries before a match.
				for (int i = 0; i < keynames.Count; i++)
				{
					if ((Convert.ToDouble(keywidths[i], CultureInfo.InvariantCulture) == panellabels[0].keywidth[keynum]) && (Convert.ToDouble(keyheights[i], CultureInfo.InvariantCulture) == panellabels[0].keyheight[keynum]))
					{
						match1 = i;
						break;
					}
					if (keynames[i].IndexOf("Custom") != -1)
					{
						int thisval = Convert.ToInt32(keynames[i].Substring(keynames[i].LastIndexOf(" ")));
						if (thisval > testval)
							testval = thisval;
					}
				}
				testval++;

				if (match1 != -1)
				{
					LegendMaker._lm.ignoreNextSizeChange = true;
					LegendMaker._lm.comboBox1.SelectedIndex = match1;
				}
				else
				{
					// With no matching preset, a new custom entry is added to the shared keynames,
					// keywidths and keyheights lists and the combo box, so it stays for later
					// opens. For example, an existing "Custom 2" leads to "Custom 3".
					keynames.Add("Custom " + testval.ToString());
					keywidths.Add(panellabels[0].keywidth[keynum].ToString(CultureInfo.InvariantCulture));
					keyheights.Add(panellabels[0].keyheight[keynum].ToString(CultureInfo.InvariantCulture));
					LegendMaker._lm.ignoreNextSizeChange = true;
					LegendMaker._lm.comboBox1.Items.Add("Custom " + testval.ToString());
					LegendMaker._lm.ignoreNextSizeChange = true;
					LegendMaker._lm.comboBox1.SelectedIndex = LegendMaker._lm.comboBox1.Items.Count - 1;
					testval++;
				}

				LegendMaker._lm.PID = xd.PID.ToString();
				LegendMaker._lm.UID = xd.UID.ToString();
				LegendMaker._lm.keycaptype = xd.KeyCap;
				// Modal, so the cursor goes back to default only after the editor closes.
				LegendMaker._lm.ShowDialog();
			}
			fm.SetMouseCursor(fm, Cursors.Default);
		}


		/// <summary>
		/// Handles a link dropped on a key, not onto another key and not as a swap. It appends a
		/// shortcut element to the key's pressed macro for the active app and layer, then rebuilds
		/// the script and refreshes. sourceKeyCID must belong to a button, or keynum stays -1 and
		/// the indexing fails.
		/// </summary>
		private void IM_RegionDragDrop(int sourceKeyCID, int destinationKeyCID, bool swap, string thislink)
		{
			if ((destinationKeyCID == -1) && (swap==false))
			{
				int keynum = -1;
				for (int i = 0; i < xd.XKControl.XKbutton.Count; i++)
				{
					if (xd.XKControl.XKbutton[i].CID == sourceKeyCID)
					{
						keynum = i;
						break;
					}
				}
				// A key whose first macro starts with a whole-key scriplet cannot take more
				// elements, so the drop is refused with a message.
				if ((xd.XKControl.XKbutton[keynum].MacroSW != null) && (xd.XKControl.XKbutton[keynum].MacroSW.Count>0) && (xd.XKControl.XKbutton[keynum].MacroSW[0].MacroElements.Count>0) && (xd.XKControl.XKbutton[keynum].MacroSW[0].MacroElements[0].Scriplet != null) && (xd.XKControl.XKbutton[keynum].MacroSW[0].MacroElements[0].Scriplet.wholekey == true))
				{
					MyMessageBox.ShowBox(MW.ERR_WHOLEKEYMACRO_EXISTS, "Whole Key Macro", "", "", "", "&OK");
					return;
				}

				// add the new element
				MacroElement Enew = new MacroElement();
				Enew.isShortcutMacro = true;
				Enew.ShortcutPath = Util.StripDQ(thislink, false);
				Enew.Description = "Shortcut[" + Enew.ShortcutPath + "]";
				Enew.Text = Enew.ShortcutPath;

				// the pressed macro of the active layer and application
				Macro Mactive = MW.GetMacroForScope(xd.XKControl.XKbutton[keynum], GUIMode.Simple, scope_active.app, scope_active.layer, MacroState.pressed);
				if (Mactive != null)
				{
					Mactive.MacroElements.Add(Enew);
				}
				else
				{
					Macro Mpress = new Macro();
					Mpress.Layer = scope_active.layer;
					Mpress.App = scope_active.app;
					Mpress.MacroState = MacroState.pressed;
					Mpress.MacroElements.Add(Enew);
					xd.XKControl.XKbutton[keynum].MacroSW.Add(Mpress);
				}

				XKButton otheribtn = xd.XKControl.XKbutton[keynum];
				// The script is rebuilt from the button's macros before the device and script
				// views are updated, so they show the new element.
				fm.ConstructScript(ref otheribtn);

				UpdateSelectedDevice(otheribtn, true);
				fm.UpdateScriptInfo();
				fm.ImageMapsRefresh();
			}
		}

		public static bool IsValidHttpUri(string uriString)
		{
			if (uriString.ToLower().StartsWith("www."))
				uriString = "http://" + uriString;
			return Uri.IsWellFormedUriString(uriString, UriKind.Absolute);
		}

		/// <summary>
		/// Sets the tooltip to the master key's name for grouped keys, or to the key's own name
		/// otherwise. tooltipbody is left unchanged when xd or the button is null, or when a
		/// grouped key has no master.
		/// </summary>
		private void IM_RegionMouseMove(int cid, ref string tooltipbody)
		{
			string pattern = "-(m[0-9]+)";
			XKButton b;

			if (xd != null)
			{
				b = xd.GetXKButton((ushort)cid);
				if (b != null)
				{
					Match match = Regex.Match(b.MultiKey, pattern);
					if (match.Success)
					{
						string keyname = match.Groups[1].Value;
						foreach (XKButton xkbt in xd.XKControl.XKbutton)
						{
							if (Regex.IsMatch(xkbt.MultiKey, keyname + "m-"))
							{
								tooltipbody = xkbt.Name;
								break;
							}
						}
					}
					else
					{
						tooltipbody = b.Name;
					}
				}
			}
		}
	}
}
