/*
 * Rebuilds the script text for one button from its software and hardware macros. ConstructScript
 * cuts the button's section out of the device script in xd and builds a skeleton of tagged lines:
 * layer checks, app checks from FormSkeletonApp, press/release blocks from GetPressReleaseBlock,
 * and hardware layer/state markers. PopulateSkeleton then renders each macro with FormCoreMacro,
 * and for hardware macros also builds hex with BuildMacroHex. It finds each macro's place by
 * searching the tags through LocateScopeInSkeleton_SW or _HW and inserts the lines there.
 * SaveMacros is the save path from a macro editor: it runs integrity prompts, merges the edited
 * press/release macros into the button, reorders hardware macros and calls ConstructScript. The
 * shared state is xd, fm, TooLong and passwordmacro.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
namespace MW3r
{
    public partial class MainGUI : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds the app-check block for one layer's apps and returns it as lines. The closing
        /// part (Else/End If) is built first and each non-default app's header and press/release
        /// block are then inserted at the front. For example, apps [default, Word, Excel] give: If
        /// AppName = "Word", block, Else If AppName = "Excel", block, Else, block, End If.
        /// </summary>
        private System.Collections.Generic.List<string> FormSkeletonApp(List<MWLib.App> apps, bool inLayerBlock)
        {

            // Indent depth of the block: one level deeper when it sits inside a layer check than
            // when the button has no layer checks.
            int tabcnt;

            if (inLayerBlock)
            {

                tabcnt = 4;

            }
            else
            {

                tabcnt = 3;

            }

            // Holds the finished block. The loop below inserts app headers in front of the tail
            // added here, so this list is not in final order until the method returns.
            List<string> core = new List<string>();
            //form the block for each app: if app-if state-pressed released

            //if apps does not include the defaul app just make app blocks 
            if (!apps.Contains(MWLib.Scope.AppDefault_SW))
            {

                // Without the default app there is no Else branch, only the closing End If. An
                // empty list gets no lines at all here and none from the loop.
                if (apps.Count() >= 1)
                {

                    core.Add(MWLib.Util.AddTabTo("End If 'End App Check    [/MWTAG15]", tabcnt));

                }


            }
            else
            {

                // With the default app plus at least one other app, the default app's macros go in
                // the Else branch, which gets its own press/release block one level deeper.
                if (apps.Count() >= 2)
                {

                    core.Add(MWLib.Util.AddTabTo("Else 'App Check          [MWTAG15]", tabcnt));
                    core.AddRange(GetPressReleaseBlock(tabcnt + 1));

                    core.Add(MWLib.Util.AddTabTo("End If 'End App Check    [/MWTAG15]", tabcnt));
                }
                else
                {

                    //the default app is the only app because there is no other macro anywhere
                    core.AddRange(GetPressReleaseBlock(tabcnt));


                }



            }
            // Insertion point at the front of core. While it is 0, the next non-default app opens
            // the chain with "If". Later apps get "Else If" and stay in the order they have in the
            // list.
            int lnwr = 0;
            for (int a = 0; a < apps.Count(); a++)
            {
                // The default app is matched by ProcessName here. Its block was already placed in
                // the tail above, or it is the whole block when it is the only app.
                if (!apps[a].ProcessName.Equals(MWLib.Scope.AppDefault_SW.ProcessName))
                {
                    if (lnwr == 0)
                    {

                        core.Insert(lnwr, MWLib.Util.AddTabTo("If AppName = \"" + apps[a].ProcessName + "\" 'App Check [MWTAG15]", tabcnt));
                        core.InsertRange(lnwr + 1, GetPressReleaseBlock(tabcnt + 1));
                        // Each app adds four lines, one header plus the three press/release lines,
                        // so the next app's header lands directly after them.
                        lnwr += 4;
                    }
                    else
                    {

                        core.Insert(lnwr, MWLib.Util.AddTabTo("Else If AppName = \"" + apps[a].ProcessName + "\" 'App Check [MWTAG15]", tabcnt));
                        core.InsertRange(lnwr + 1, GetPressReleaseBlock(tabcnt + 1));
                        lnwr += 4;
                    }


                }
            }



            // Returned lines already carry their indentation. The caller inserts them after the
            // matching layer-check line, or appends them when there is none.
            return core;
        }

        /// <summary>
        /// Returns the three-line press/release frame at the given indent. The MWTAG10 and MWTAG11
        /// tags are what LocateScopeInSkeleton_SW searches for, and a macro's lines are inserted
        /// directly after the matching line, so they fall inside the If or the Else branch.
        /// </summary>
        private System.Collections.Generic.List<string> GetPressReleaseBlock(int tabCnt)
        {

            return new List<string>() {

                            MWLib.Util.AddTabTo("If State 'Pressed          [MWTAG10]",tabCnt),
                            MWLib.Util.AddTabTo("Else 'Released             [MWTAG11]",tabCnt),
                            MWLib.Util.AddTabTo("End If 'Press-Release      [/MWTAG10/MWTAG11]",tabCnt)
                    };


        }
        /// <summary>
        /// Appends the script lines for one macro element to core. The kinds are checked in a fixed
        /// order: keycapture, text, shortcut, scriplet, custom. The first match wins and returns,
        /// and an element matching none adds nothing. Except for scriplets, the output is wrapped
        /// in "'&lt;description&gt;" and "'&lt;/description&gt;" comment lines, and BuildMacroHex
        /// later reads these lines back for hardware macros.
        /// </summary>
        private void FormCoreMacro(MWLib.MacroElement _me, MWLib.MacroState _mstate, ref List<string> core, bool swmode)
        {
            // A keycapture element becomes one line built by BuildScanCodeStr from its scan codes.
            // swmode selects between the software and hardware forms.
            if (_me.isKeycaptureMacro)
            {

                core.Add("'<" + _me.Description + ">");
                core.Add(BuildScanCodeStr(_me.ScanCodes, swmode));
                core.Add("'</" + _me.Description + ">");
                return;
            }

            // Only text macros pass their description through TruncateTag for the wrapping tags.
            // The text itself is placed inside the quoted sendUnicodeString call as it is.
            if (_me.isTextMacro)
            {

                core.Add("'<" + MWLib.Util.TruncateTag(_me.Description) + ">");
                core.Add("MW3.sendUnicodeString(\"" + _me.Text + "\")");
                core.Add("'</" + MWLib.Util.TruncateTag(_me.Description) + ">");
                return;
            }
            if (_me.isShortcutMacro)
            {

                core.Add("'<" + _me.Description + ">");
                // Without a URL the shortcut path is run with an empty argument string. With a URL
                // the browser is run with the URL as its argument.
                if (string.IsNullOrEmpty(_me.URL))
                {

                    core.Add("MW3.RunApp(\"" + _me.ShortcutPath + "\",\"\")");


                }
                else
                {
                    // Wraps the browser path in quotes when it does not already start with one.
                    // This writes back into the element, so later rebuilds see the quoted value
                    // and do not wrap it twice.
                    if (_me.WebBrowser.Substring(0, 1) != "\"")
                    {
                        _me.WebBrowser = "\"" + _me.WebBrowser + "\"";
                    }
                    core.Add("MW3.RunApp(" + _me.WebBrowser + ",\"" + _me.URL + "\")");

                }
                core.Add("'</" + _me.Description + ">");
                return;
            }

            // Scriplet output comes entirely from GetScripletCode, which gets the macro state as
            // well, and no wrapping tags are added here.
            if (_me.Scriplet != null)
            {
                core.AddRange(GetScripletCode(_me, _mstate, swmode));
                return;
            }
            // Custom macros are copied line for line between the description tags. A null or empty
            // list adds nothing.
            if (_me.CustomMacro != null && _me.CustomMacro.Count > 0)
            {
                core.Add("'<" + _me.Description + ">");
                for (int g = 0; g < _me.CustomMacro.Count; g++)
                {
                    core.Add(_me.CustomMacro[g]);
                }
                core.Add("'</" + _me.Description + ">");
            }

        }
        /// <summary>
        /// Finds where a hardware macro goes. It locates this layer's "'DisplayName\t[HWTAG1]"
        /// header, then the first HWTAG2 (pressed) or HWTAG3 (released) marker at or after it. It
        /// returns in index the line after that marker and in tabcnt the marker's indent plus one.
        /// </summary>
        private void LocateScopeInSkeleton_HW(
            List<string> skeleton,
            MWLib.Layer L,
            MWLib.MacroState MS,
            ref int index,
            ref int tabcnt)
        {

            // The header search starts at 0. ConstructScript places all hardware markers at the
            // top of the skeleton, ahead of the software part.
            int hwStart = skeleton.FindIndex(
                                              0,
                                              new MWLib.stringMatcher(
                                                  "'" +
                                                  L.DisplayName +
                                                  "\t[HWTAG1]"
                                              ).Match
                                          );

            // When no header for the layer exists, index is left as the caller passed it before
            // the indent lookup below.
            if (hwStart > -1)
            {
                if (MS == MWLib.MacroState.Pressed)
                {

                    index = skeleton.FindIndex(
                                              hwStart,
                                              new MWLib.stringMatcher(
                                            "[HWTAG2]"
                                               ).Match
                                            );

                }
                else
                {
                    index = skeleton.FindIndex(
                                             hwStart,
                                                new MWLib.stringMatcher(
                                                "[HWTAG3]"
                                                ).Match
                                            );

                }
            }
            // Macro lines are indented one level past their marker. For example, a marker with 2
            // tabs gives tabcnt 3, and the insert position is the marker's line plus one.
            tabcnt = MWLib.Util.CountTabsStr(skeleton[index]) + 1;
            index += 1;
        }
        /// <summary>
        /// Finds where a software macro goes in the skeleton. It first counts MWTAG16 (layer-check)
        /// and MWTAG15 (app-check) lines to learn which nesting the skeleton has. It then finds the
        /// line of the macro's layer check and app check, and finally the first MWTAG10 (pressed)
        /// or MWTAG11 (released) line after the innermost match.
        /// </summary>
        private void LocateScopeInSkeleton_SW(
            List<string> skeleton,
            MWLib.Layer L,
            MWLib.App A,
            MWLib.MacroState MS,
            ref int index,
            ref int tabcnt)
        {
            //if it is the default layer and app push on the end
            //if it is default layer & specific app keep looping until the macro state
            //if it it a unique layer, & default app, jump past the the layer checks and default app go until that state
            //if it is a unqiue layer, & specific app, jump past layer checks and the default app, and loop until that state

            // multi layers, not default and : 1) no app spec 2) app spec
            int numLayers = skeleton.Count(p => p.Contains("[MWTAG16]"));
            // numApps counts every app-check line, including the closing End If lines, so it is
            // above zero whenever any app block exists.
            int numApps = skeleton.Count(p => p.Contains("[MWTAG15]"));
            int layerLoc = -1;
            int appLoc = -1;
            // layerLoc and appLoc stay -1 for any level the skeleton lacks, and that selects the
            // search start below.
            if (numLayers > 0)
            { // if there are multilayers

                if (numApps > 0)
                {//multi layers and multi apps
                    // The default layer has no named check of its own. Its macros live in the
                    // "Else 'Layer Check" branch.
                    if (L.VarName == MWLib.Scope.LayerDefault_SW.VarName)
                    {
                        layerLoc = skeleton.FindIndex(
                                                 0,
                                                 new MWLib.stringMatcher(
                                                     "Else 'Layer Check          [MWTAG16]"
                                                 ).Match
                                             );
                        // Both app searches start from layerLoc, so they find the first matching
                        // app line inside or after this layer's branch.
                        if (A.ProcessName == MWLib.Scope.AppDefault_SW.ProcessName)
                        {
                            appLoc = skeleton.FindIndex(
                                                    layerLoc,
                                                    new MWLib.stringMatcher(
                                                        "Else 'App Check          [MWTAG15]"
                                                    ).Match
                                                );
                        }
                        else
                        {
                            appLoc = skeleton.FindIndex(
                                                    layerLoc,
                                                    new MWLib.stringMatcher(
                                                        A.ProcessName + "\" 'App Check [MWTAG15]"
                                                    ).Match
                                                );
                        }



                    }
                    else
                    {
                        // A named layer is found by its "VarName = 1 'Layer Check" line.
                        layerLoc = skeleton.FindIndex(
                                                 0,
                                                 new MWLib.stringMatcher(
                                                     L.VarName + " = 1 'Layer Check [MWTAG16]"
                                                 ).Match
                                             );
                        // defLoc is the next layer-check line after this layer's, which marks
                        // where this layer's branch stops.
                        int defLoc = skeleton.FindIndex(
                                                    layerLoc + 1,
                                                    new MWLib.stringMatcher(
                                                        "Layer Check"
                                                    ).Match
                                                );

                        if (A.ProcessName == MWLib.Scope.AppDefault_SW.ProcessName)
                        {
                            appLoc = skeleton.FindIndex(
                                          layerLoc,
                                          new MWLib.stringMatcher(
                                              "Else 'App Check          [MWTAG15]"
                                          ).Match
                                      );
                            // A default-app Else found past defLoc belongs to a later layer. It is
                            // dropped, so the state search below starts from layerLoc instead.
                            if (appLoc > defLoc) appLoc = -1;
                        }
                        else
                        {
                            appLoc = skeleton.FindIndex(
                                                      layerLoc,
                                                      new MWLib.stringMatcher(
                                                          A.ProcessName + "\" 'App Check [MWTAG15]"
                                                      ).Match
                                                  );
                        }
                    }


                }
                else
                {
                    // Layers without app checks need only layerLoc, and the press/release frame is
                    // found from there.
                    if (L.VarName == MWLib.Scope.LayerDefault_SW.VarName)
                    {

                        layerLoc = skeleton.FindIndex(
                                            0,
                                            new MWLib.stringMatcher(
                                                "Else 'Layer Check          [MWTAG16]"
                                            ).Match
                                        );
                    }
                    else
                    {
                        layerLoc = skeleton.FindIndex(
                                            0,
                                            new MWLib.stringMatcher(
                                                L.VarName + " = 1 'Layer Check [MWTAG16]"
                                            ).Match
                                        );
                    }

                }
            }
            else
            {
                if (numApps > 0)
                {

                    if (A.ProcessName == MWLib.Scope.AppDefault_SW.ProcessName)
                    {
                        appLoc = skeleton.FindIndex(
                                                0,
                                                new MWLib.stringMatcher(
                                                    "Else 'App Check          [MWTAG15]"

                                                ).Match
                                            );
                    }
                    else
                    {
                        appLoc = skeleton.FindIndex(
                                                    0,
                                                    new MWLib.stringMatcher(
                                                        A.ProcessName + "\" 'App Check [MWTAG15]"
                                                    ).Match
                                                );
                    }
                }
            }

            // The search for the state marker starts at the innermost location found: appLoc when
            // present, else layerLoc, else the top of the skeleton.
            if (layerLoc == -1 && appLoc == -1)
            {
                if (MS == MWLib.MacroState.Pressed)
                {
                    index = skeleton.FindIndex(
                                                    0,
                                                    new MWLib.stringMatcher(
                                                        "[MWTAG10]"
                                                    ).Match
                                                );
                }
                else
                {
                    index = skeleton.FindIndex(
                                                    0,
                                                    new MWLib.stringMatcher(
                                                    "[MWTAG11]"
                                                    ).Match
                                                );

                }
            }
            else if (layerLoc > -1 && appLoc == -1)
            {
                if (MS == MWLib.MacroState.Pressed)
                {
                    index = skeleton.FindIndex(
                                                   layerLoc,
                                                   new MWLib.stringMatcher(
                                                       "[MWTAG10]"
                                                   ).Match
                                                );
                }
                else
                {
                    index = skeleton.FindIndex(
                                                   layerLoc,
                                                   new MWLib.stringMatcher(
                                                   "[MWTAG11]"
                                                   ).Match
                                                );

                }
            }
            else if (layerLoc == -1 && appLoc > -1)
            {
                if (MS == MWLib.MacroState.Pressed)
                {
                    index = skeleton.FindIndex(
                                                   appLoc,
                                                   new MWLib.stringMatcher(
                                                       "[MWTAG10]"
                                                   ).Match
                                                );
                }
                else
                {
                    index = skeleton.FindIndex(
                                                   appLoc,
                                                   new MWLib.stringMatcher(
                                                   "[MWTAG11]"
                                                   ).Match
                                                );

                }
            }
            else if (layerLoc > -1 && appLoc > -1)
            {
                if (MS == MWLib.MacroState.Pressed)
                {
                    index = skeleton.FindIndex(
                                                   appLoc,
                                                   new MWLib.stringMatcher(
                                                       "[MWTAG10]"
                                                   ).Match
                                                );
                }
                else
                {
                    index = skeleton.FindIndex(
                                                   appLoc,
                                                   new MWLib.stringMatcher(
                                                   "[MWTAG11]"
                                                   ).Match
                                                );

                }
            }

            // The same indentation rule as the hardware case applies: one tab deeper than the
            // marker, inserted on the line after it.
            tabcnt = MWLib.Util.CountTabsStr(skeleton[index]) + 1;
            index += 1;
        }


        /// <summary>
        /// Constructs the script for the device being shown on the GUI
        /// </summary>
        private void ConstructScript(ref MWLib.XKButton xkbt)
        {

            // xd is the device whose script is rebuilt. Without one there is nothing to edit.
            if (xd == null) return;
            ControlLib.ImageMap.MacroExists(xkbt.MacroSW);
            ControlLib.ImageMap.MacroExists(xkbt.MacroHW_scr);
            //get the key scripts from the device

            List<string> lines = MWLib.Util.SplitScrLines(xd.ScriptSource);
            // These hold the line range of this button's section in the device script.
            // UpdateSectionIndexes finds it by the button's CID.
            int startIndex = -1;
            int stopIndex = -1;
            MWLib.MW.UpdateSectionIndexes(null, xd, lines, xkbt.CID, ref startIndex, ref stopIndex);

            int hwstartIndex = -1;
            for (int a = startIndex; a < stopIndex; a++)
            {
                if (lines[a].Contains("[MWTAG17]"))
                {
                    break;
                }
            }

            for (int a = startIndex; a < stopIndex; a++)
            {

                if (lines[a].Contains("[HWTAG1]"))
                {
                    hwstartIndex = a;

                    break;
                }

            }

            if (hwstartIndex == -1 && startIndex > 0)
            {
                hwstartIndex = startIndex;
            }
            if (hwstartIndex > -1)
            {
                for (int a = hwstartIndex; a < stopIndex; a++)
                {
                    if (lines[a].Contains("[MWTAG10]") || lines[a].Contains("[MWTAG15]") || lines[a].Contains("[MWTAG16]"))
                    {
                        break;
                    }

                }

            }

            lines.RemoveRange(startIndex + 1, stopIndex - startIndex);

            // Indexes are looked up again because the removal shifted the lines after the section.
            MWLib.MW.UpdateSectionIndexes(null, xd, lines, xkbt.CID, ref startIndex, ref stopIndex);
            List<string> core;
            // SWstack maps each software layer to its distinct apps and HWStack maps each hardware
            // layer to its states. Both are SortedLists, so layers are walked in the Layer type's
            // own order. FormSkeletonLayer fills core with the layer checks for SWstack before the
            // app blocks are inserted.
            SortedList<MWLib.Layer, List<MWLib.App>> SWstack = new SortedList<MWLib.Layer, List<MWLib.App>>();
            SortedList<MWLib.Layer, List<MWLib.MacroState>> HWStack = new SortedList<MWLib.Layer, List<MWLib.MacroState>>();

            core = new List<string>();

            //stack software layer/app check 
            foreach (MWLib.Macro M in xkbt.MacroSW)
            {
                // The first pass only registers the layers. Apps are added per layer in the second
                // pass below, each at most once and in first-seen order.
                if (!SWstack.ContainsKey(M.Layer))
                {
                    SWstack.Add(M.Layer, new List<MWLib.App>());

                }
            }
            // Each hardware macro adds its state to its layer's list without a duplicate check, so
            // every macro yields its own marker line later.
            if (xkbt.MacroHW_scr != null)
            {
                foreach (MWLib.Macro M in xkbt.MacroHW_scr)
                {

                    if (!HWStack.ContainsKey(M.Layer))
                    {
                        HWStack.Add(M.Layer, new List<MWLib.MacroState>() { M.MacroState });

                    }
                    else
                    {
                        HWStack[M.Layer].Add(M.MacroState);
                    }
                }
            }

            foreach (MWLib.Macro M in xkbt.MacroSW)
            {
                if (!(SWstack[M.Layer].Contains(M.App)))
                {
                    SWstack[M.Layer].Add(M.App);
                }
            }
            //form the block for each layer
            //push default layer onto the to of the stack
            FormSkeletonLayer(ref core, SWstack);
            //For all layers 
            foreach (KeyValuePair<MWLib.Layer, List<MWLib.App>> L in SWstack)
            {
                //if this is a default layer no layer check for layer
                if (L.Key.DisplayName.Equals(MWLib.Scope.LayerDefault_SW.DisplayName))
                {
                    // Default-layer apps go directly after the "Else 'Layer Check" line at indent
                    // 4. If that line is absent, there are no layer checks, and the app block is
                    // appended at indent 3.
                    int lnwr = core.FindIndex(
                        0,
                        new MWLib.stringMatcher(
                            "Else 'Layer Check          [MWTAG16]"
                        ).Match);
                    if (lnwr >= 0)
                    {
                        core.InsertRange(lnwr + 1, FormSkeletonApp(L.Value, true));
                    }
                    else
                    {
                        core.AddRange(FormSkeletonApp(L.Value, false));
                    }
                }
                else
                {

                    // A named layer's app block goes after its own layer-check line. When that
                    // line is not in core, this layer's app block is not added.
                    int lnwr = core.FindIndex(
                        0,
                        new MWLib.stringMatcher(
                            L.Key.VarName + " = 1 'Layer Check [MWTAG16]"
                        ).Match);

                    if (lnwr >= 0)
                    {

                        core.InsertRange(lnwr + 1, FormSkeletonApp(L.Value, true));
                    }
                }
            }
            // if the core is still empty due to no software macro just add the press/release block
            if (core.Count() == 0)
            {

                core.AddRange(GetPressReleaseBlock(3));
            }

            int hwfuncstack = 0;

            foreach (KeyValuePair<MWLib.Layer, List<MWLib.MacroState>> L in HWStack)
            {

                core.Insert(hwfuncstack++, MWLib.Util.AddTabTo(L.Key.DisplayName + "\t[HWTAG1]", 2, true));                   //for each layer

                foreach (MWLib.MacroState MS in L.Value)
                {
                    if (MS == MWLib.MacroState.Pressed)
                    {

                        core.Insert(hwfuncstack++, MWLib.Util.AddTabTo(MS.ToString() + "\t[HWTAG2]", 2, true));           //for the state of this layer
                    }
                    else if (MS == MWLib.MacroState.Released)
                    {
                        core.Insert(hwfuncstack++, MWLib.Util.AddTabTo(MS.ToString() + "\t[HWTAG3]", 2, true));           //for the state of this layer
                    }


                }


            }
            //loop over hw and sw macros and place core into skeleton

            PopulateSkeleton(ref xkbt, ref core, startIndex, true);

            // Software macros are placed first and hardware macros second. Each placement finds
            // its spot again by tag search, so earlier insertions do not move later targets.
            PopulateSkeleton(ref xkbt, ref core, startIndex, false);

            // The filled skeleton goes directly after the section's first line, the line the
            // removal above kept.
            lines.InsertRange(startIndex + 1, core);      //add the core to the device



            // The -restricted- and -blocked- flags are appended to the button's "Case CID" line.
            // The regex check keeps a repeated rebuild from appending the flag twice.
            if (xkbt.Restricted)
            {


                int tmploc = lines.FindIndex(0, new MWLib.stringMatcher("Case " + xkbt.CID).Match);

                if (Regex.IsMatch(lines[tmploc], "-restricted-", RegexOptions.Singleline) == false)
                {
                    lines[tmploc] = lines[tmploc].TrimEnd() + " -restricted-";
                }
            }

            if (xkbt.Blocked)
            {
                int tmploc = lines.FindIndex(0, new MWLib.stringMatcher("Case " + xkbt.CID).Match);

                if (Regex.IsMatch(lines[tmploc], "-blocked-", RegexOptions.Singleline) == false)
                {
                    lines[tmploc] = lines[tmploc].TrimEnd() + " -blocked-";
                }

            }

            // The edited line list is joined back and replaces the device's whole script text.
            xd.ScriptSource = MWLib.MW.ScriptLinesToString(lines);
        }
        /// <summary>
        /// Renders every macro of one list, software or hardware, and inserts its lines into the
        /// skeleton at its scope's position. For hardware macros it also builds and checks the hex
        /// one element at a time, can drop bad elements from the macro itself, and stores the
        /// result in srcM.Hex. TooLong is cleared at the start of each call, so after
        /// ConstructScript it reflects only the hardware pass.
        /// </summary>
        private void PopulateSkeleton(ref MWLib.XKButton xkbt, ref List<string> skeleton, int cid_start, bool isSWMacro)
        {

            List<MWLib.Macro> srcMac = isSWMacro ? xkbt.MacroSW : xkbt.MacroHW_scr;
            TooLong = false;

            // Macros are placed only when ControlLib.ImageMap.MacroExists reports true for the
            // list.
            if (ControlLib.ImageMap.MacroExists(srcMac))
            {

                foreach (MWLib.Macro srcM in srcMac)
                {

                    // hexwrloc is the first line in core not yet turned into hex and cntr is
                    // core's length after the current element. The element's lines are therefore
                    // core[hexwrloc..cntr). strlencnt is srcHex's length before the element, so
                    // the element's own hex starts there.
                    int hexwrloc = 0;
                    int cntr = 0;
                    string srcHex = string.Empty;
                    List<string> core = new List<string>();
                    int strlencnt = 0;

                    for (int me = 0; me < srcM.MacroElements.Count(); me++)
                    {

                        FormCoreMacro(srcM.MacroElements[me], srcM.MacroState, ref core, isSWMacro);
                        cntr = core.Count();
                        int elementStart = hexwrloc;


                        // Software macros need no hex, so their srcHex stays empty and their Hex
                        // becomes an empty string.
                        if (!isSWMacro)
                        {

                            // Hex for this element is appended to srcHex. hexwrloc then moves past
                            // the element's lines so the next element converts only its own lines.
                            BuildMacroHex(srcM.MacroElements[me], core, ref srcHex, hexwrloc, cntr);
                            hexwrloc = cntr;


                            if (srcM.MacroState == MWLib.MacroState.Released)
                            {

                                // Counts space-separated tokens in all the hex so far. For
                                // example, "FC 01 02" counts 3. Over 255 on a release macro shows
                                // one warning per call and sets TooLong, which
                                // MacroSavedEventHandler reads to keep the editor open.
                                var srcHexLength = Regex.Split(srcHex, " ").Count();

                                if (srcHexLength > 255 && !TooLong)
                                {
                                    MessageBox.Show(
                                        "The macro on the Release of the key is too long.  Click Pause and edit the Release macro.",
                                        "Release Macro Too Long"
                                    );
                                    TooLong = true;
                                }
                            }

                            if (xd.Type == (byte)HardwareType.Keywall)
                            {
                                // Only the hex this element added is checked, found from the
                                // length recorded before the element.
                                var strippedHex = srcHex.Substring(strlencnt, (srcHex.Length - strlencnt));
                                if (strippedHex.Length > 1)
                                {
                                    // Example trace: the hex "FC 01 FE 00 11" starts with FC, is
                                    // longer than 8 characters and has FE at characters 6 and 7,
                                    // so it is rejected. Hex under two characters means the
                                    // element produced nothing and goes to the else branch.
                                    if ((strippedHex.Substring(0, 2).ToUpper() == "FC") && (strippedHex.Length > 8))
                                    {
                                        if ((strippedHex.Substring(6, 2).ToUpper() == "FE"))
                                        {
                                            // passwordmacro is a shared flag that is set when this
                                            // pattern is found.
                                            passwordmacro = true;
                                            MessageBox.Show(
                                                "Error detected in macro. Macro not written. See error log.",
                                                "Error in macro",
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error
                                            );
                                            Exception e = new Exception();
                                            e.Source = "Bad macro: " + strippedHex + " Macroelement: " + srcM.MacroElements[me].Description.ToString() + " Element#: " + me.ToString();
                                            MWLib.ErrorLog.ErrorRoutine("1", e, true);
                                            // The element is removed from the macro itself and me
                                            // is stepped back. The loop's increment then revisits
                                            // the same index, which now holds the next element.
                                            srcM.MacroElements.RemoveAt(me--);
                                            // Rolls back every trace of the rejected element: its
                                            // hex, its script lines and the hex cursor. The macro
                                            // then continues as if the element had never been
                                            // there.
                                            srcHex = srcHex.Substring(0, strlencnt);
                                            core.RemoveRange(elementStart, cntr - elementStart);
                                            hexwrloc = elementStart;
                                        }
                                    }
                                }
                                else
                                {
                                    // An element that produced no hex is logged, but unlike the
                                    // case above it stays in the macro and its script lines stay
                                    // in core.
                                    MessageBox.Show(
                                       "Error detected in function macro. See error log.",
                                       "Error in macro",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Error
                                    );
                                    Exception e = new Exception();
                                    e.Source = "Bad function, scriptlet not loaded, Macroelement: " + srcM.MacroElements[me].Description.ToString() + " Element#: " + me.ToString();
                                    MWLib.ErrorLog.ErrorRoutine("1", e, true);

                                }
                            }

                            // Records the hex length after this element, which is the start of the
                            // next element's hex.
                            strlencnt = srcHex.Length;
                        }

                    }
                    // The hex is stored on the macro even when the too-long warning fired, so the
                    // stored value can exceed the limit.
                    srcM.Hex = srcHex.Trim();

                    int locwr = -1;
                    int tabcnt = 0;
                    // locwr starts at -1 and receives the line after the matching state marker,
                    // while tabcnt receives the marker's indent plus one.
                    if (isSWMacro)
                    {
                        LocateScopeInSkeleton_SW(
                            skeleton,
                            srcM.Layer,
                            srcM.App,
                            srcM.MacroState,
                            ref locwr,
                            ref tabcnt
                        );
                    }
                    else
                    {
                        LocateScopeInSkeleton_HW(
                            skeleton,
                            srcM.Layer,
                            srcM.MacroState,
                            ref locwr,
                            ref tabcnt
                        );
                    }


                    // Each macro is inserted directly after its marker. When two macros share a
                    // marker, the one placed later ends up above the earlier one.
                    skeleton.InsertRange(
                                locwr,
                                MWLib.Util.AddTabTo(
                                     core, tabcnt)
                            );





                }
            }

        }

        /// <summary>
        /// Builds the hexadecimal macro as a string
        /// </summary>
        /// <param name="me">Macroelement being built</param>
        /// <param name="hex">String containing hexadecimal macro</param>
        private void BuildMacroHex(MWLib.MacroElement me, List<string> core, ref string hex, int start, int stop)
        {
            // Keycapture elements are converted from the element itself and the other kinds from
            // the script lines between start and stop in core. Keywall and NeverKeys each use
            // their own MWLib converter, and any other device type leaves hex unchanged.
            if (me.isKeycaptureMacro)
            {

                if (xd.Type == (byte)HardwareType.Keywall) MWLib.MW.BuildMacroHex(me, ref hex);
                else if (xd.Type == (byte)HardwareType.NeverKeys) MWLib.MW.BuildMacroHexMWII(me, ref hex);
                return;
            }
            else
            {
                if (xd.Type == (byte)HardwareType.Keywall) MWLib.MW.HWMacroToHex(core, null, ref hex, start, stop, xd);

                else if (xd.Type == (byte)HardwareType.NeverKeys) MWLib.MW.HWMacroToHexMWII(core, null, ref hex, start, stop, xd);
            }
        }
        /// <summary>
        /// Runs when the macro editor, the sender, reports a save. It saves through SaveMacros and
        /// then closes the editor unless the rebuild set TooLong. In that case the flag is cleared
        /// and the editor stays open for the release macro to be edited.
        /// </summary>
        private static void MacroSavedEventHandler(object sender, EventArgs e)
        {

            ControlLib.ProgramInterfaces.iProgram Pi = (ControlLib.ProgramInterfaces.iProgram)sender;
            SaveMacros(Pi);

            if (MainGUI.fm.TooLong)
            {
                MainGUI.fm.TooLong = false;
                return;
            }

            Pi.FormClose();


        }

        /// <summary>
        /// Applies an editor's press and release macros to the button named by the editor, within
        /// the active GUI mode, app and layer. It first warns about keys left down and about a
        /// press delay combined with a release macro. Either warning lets the user cancel, and No
        /// is the default button. It then adds, replaces or removes the stored macros, reorders
        /// hardware macros and rebuilds the script.
        /// </summary>
        private static void SaveMacros(ControlLib.ProgramInterfaces.iProgram pi)
        {
            // When no button with the editor's name exists on the device, nothing is saved.
            MWLib.XKButton xkbt = MWLib.MW.GetXKButton(xd, pi.ButtonName);

            if (xkbt != null)
            {

                // These are the macros already stored for the active scope. Null means that state
                // has no macro yet, which decides add versus replace below.
                MWLib.Macro targetPress = MWLib.MW.GetMacroForScope(xkbt, MainGUI.guimode, MainGUI.scope_active.app, MainGUI.scope_active.layer, MWLib.MacroState.Pressed);
                MWLib.Macro targetRelease = MWLib.MW.GetMacroForScope(xkbt, MainGUI.guimode, MainGUI.scope_active.app, MainGUI.scope_active.layer, MWLib.MacroState.Released);
                List<int> stuckKeys = new List<int>();

                // masterKeySet tracks, per scan code from 0 to 1023, whether the key is left down.
                // Press elements are replayed first and release elements second, so a key pressed
                // on press and released on release does not count as stuck.
                bool[] masterKeySet = null;
                bool withDelayPress = false;

                masterKeySet = new bool[1024];
                for (int i = 0; i < 1024; ++i) masterKeySet[i] = false;
                if (pi.Mac_press != null)
                {

                    foreach (MWLib.MacroElement ME in pi.Mac_press.MacroElements)
                    {

                        if (ME.isKeycaptureMacro)
                        {
                            foreach (int[] key in ME.ScanCodes)
                            {

                                // Each scan code entry holds the code at index 0 and the direction
                                // at index 1, where 1 sets the key down and any other value clears
                                // it. For example, [5,1] then [5,0] leaves key 5 up.
                                if (key[1] == 1)
                                {
                                    masterKeySet[key[0]] = true;

                                }
                                else
                                {
                                    masterKeySet[key[0]] = false;
                                }
                            }

                            // A keycapture element is not also checked for functions.
                            continue;
                        }
                        // Only press elements are scanned for insertDelay. A delay on the release
                        // macro does not trigger the warning below.
                        if (ME.isFunctionMacro)
                        {
                            for (int i = 0; i < ME.Functions.Count; ++i)
                            {
                                if (ME.Functions[i].FuncName == "insertDelay") withDelayPress = true;
                            }
                        }
                    }
                }


                // Any non-null release macro counts, even one with no elements.
                bool withReleaseMacro = false;
                if (pi.Mac_release != null)
                {
                    withReleaseMacro = true;
                    foreach (MWLib.MacroElement ME in pi.Mac_release.MacroElements)
                    {
                        if (ME.isKeycaptureMacro)
                        {
                            foreach (int[] key in ME.ScanCodes)
                            {

                                if (key[1] == 1)
                                {
                                    masterKeySet[key[0]] = true;
                                }
                                else
                                {

                                    masterKeySet[key[0]] = false;
                                }
                            }
                        }
                    }
                }

                // Every scan code still down after both macros is collected, and their names are
                // looked up in MWLib.MW.scantochar for the message.
                bool stuck = false;

                for (int b = 0; b < 1024; ++b)
                {
                    if (masterKeySet[b])
                    {
                        stuck = true;
                        stuckKeys.Add(b);
                    }

                }

                if (stuck)
                {
                    string stuckString = "";
                    for (int i = 0; i < stuckKeys.Count; ++i)
                    {
                        stuckString = stuckString + MWLib.MW.scantochar[stuckKeys[i]] + ", ";
                    }
                    // Drops the trailing separator. For example, "A, B, " becomes "A, B".
                    int INDEXC = stuckString.LastIndexOf(",");
                    if (INDEXC != -1)
                    {
                        stuckString = stuckString.Remove(INDEXC, 1);
                        stuckString = stuckString.Trim();
                    }
                    if (MessageBox.Show("MW3.1 has detected a stuck key or keys (" + stuckString + ") in this macro.  Do you still want to save this macro?",
                        "Integrity Check Error",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button2
                    ) == DialogResult.No)
                    {
                        return;
                    }
                }

                // The delay warning appears only when a press delay and a release macro both
                // exist.
                if (withDelayPress)
                {
                    if (withReleaseMacro)
                    {

                        if (MessageBox.Show(
                            "MW3.1 found a delay on the press event and a macro on the release event.  This could result in a stuck key or other unexpected results if the key is released before the delay ends.  When using a delay it is recommended to keep all macros on the same event.  Do you still want to save this macro?",
                            "Integrity Check Error",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Exclamation,
                            MessageBoxDefaultButton.Button2
                        ) == DialogResult.No)
                        {
                            return;
                        }
                    }
                }



                // A new press macro is added to the software or hardware list by GUI mode. A mode
                // matching neither pair adds nothing.
                if (targetPress == null && pi.Mac_press != null)
                {
                    //add target 
                    if ((MainGUI.guimode == MWLib.GUIMode.soft_layering || MainGUI.guimode == MWLib.GUIMode.soft_std))
                    {
                        xkbt.MacroSW.Add(pi.Mac_press);
                    }
                    else if ((MainGUI.guimode == MWLib.GUIMode.hard_layering || MainGUI.guimode == MWLib.GUIMode.hard_std))
                    {

                        xkbt.MacroHW_scr.Add(pi.Mac_press);
                    }


                }
                else if (targetPress != null)
                {

                    // An existing press macro is replaced at its index, or removed when the
                    // editor's press macro is null.
                    int pressIndex = MWLib.MW.GetMacroIndexForScope(xkbt, MainGUI.guimode, MainGUI.scope_active.app, MainGUI.scope_active.layer, MWLib.MacroState.Pressed);


                    if (pi.Mac_press != null)
                    {
                        //change setting
                        if ((MainGUI.guimode == MWLib.GUIMode.soft_layering || MainGUI.guimode == MWLib.GUIMode.soft_std))

                        {
                            xkbt.MacroSW[pressIndex] = pi.Mac_press;
                        }
                        else if ((MainGUI.guimode == MWLib.GUIMode.hard_layering || MainGUI.guimode == MWLib.GUIMode.hard_std))
                        {

                            xkbt.MacroHW_scr[pressIndex] = pi.Mac_press;
                        }



                    }
                    else
                    {

                        //delete because it is null
                        if ((MainGUI.guimode == MWLib.GUIMode.soft_layering || MainGUI.guimode == MWLib.GUIMode.soft_std))
                        {
                            xkbt.MacroSW.RemoveAt(pressIndex);
                        }
                        else if ((MainGUI.guimode == MWLib.GUIMode.hard_layering || MainGUI.guimode == MWLib.GUIMode.hard_std))
                        {

                            xkbt.MacroHW_scr.RemoveAt(pressIndex);
                        }
                    }
                }
                // Release is handled the same way as press, after it.
                if (targetRelease == null && pi.Mac_release != null)
                {
                    //add target 
                    if ((MainGUI.guimode == MWLib.GUIMode.soft_layering || MainGUI.guimode == MWLib.GUIMode.soft_std))
                    {
                        xkbt.MacroSW.Add(pi.Mac_release);
                    }
                    else if ((MainGUI.guimode == MWLib.GUIMode.hard_layering || MainGUI.guimode == MWLib.GUIMode.hard_std))
                    {

                        xkbt.MacroHW_scr.Add(pi.Mac_release);
                    }


                }
                else if (targetRelease != null)
                {

                    // The release index is looked up only after the press change, so it already
                    // reflects a press macro removed above.
                    int releaseIndex = MWLib.MW.GetMacroIndexForScope(xkbt, MainGUI.guimode, MainGUI.scope_active.app, MainGUI.scope_active.layer, MWLib.MacroState.Released);

                    if (pi.Mac_release != null)
                    {
                        //change setting
                        if ((MainGUI.guimode == MWLib.GUIMode.soft_layering || MainGUI.guimode == MWLib.GUIMode.soft_std))
                        {
                            xkbt.MacroSW[releaseIndex] = pi.Mac_release;
                        }
                        else if ((MainGUI.guimode == MWLib.GUIMode.hard_layering || MainGUI.guimode == MWLib.GUIMode.hard_std))
                        {

                            xkbt.MacroHW_scr[releaseIndex] = pi.Mac_release;
                        }

                    }
                    else
                    {
                        //delete because it is null
                        if ((MainGUI.guimode == MWLib.GUIMode.soft_layering || MainGUI.guimode == MWLib.GUIMode.soft_std))
                        {
                            xkbt.MacroSW.RemoveAt(releaseIndex);
                        }
                        else if ((MainGUI.guimode == MWLib.GUIMode.hard_layering || MainGUI.guimode == MWLib.GUIMode.hard_std))
                        {

                            xkbt.MacroHW_scr.RemoveAt(releaseIndex);
                        }
                    }
                }


                // Hardware macros are rewritten in the order Layer_1 pressed, Layer_1 released,
                // Layer_2 pressed, Layer_2 released. For example, [L2 pressed, L1 released, L1
                // pressed] becomes [L1 pressed, L1 released, L2 pressed]. The sorted list is
                // copied over the first MC.Count slots.
                if (xkbt.MacroHW_scr != null && xkbt.MacroHW_scr.Count > 1)
                {
                    List<MWLib.Macro> MC = new List<MWLib.Macro>();
                    for (int i = 0; i < xkbt.MacroHW_scr.Count; ++i)
                    {

                        if (xkbt.MacroHW_scr[i].Layer.DisplayName == "Layer_1" && xkbt.MacroHW_scr[i].MacroState == MWLib.MacroState.Pressed)
                        {
                            MC.Add(xkbt.MacroHW_scr[i]);
                        }

                    }
                    for (int i = 0; i < xkbt.MacroHW_scr.Count; ++i)
                    {

                        if (xkbt.MacroHW_scr[i].Layer.DisplayName == "Layer_1" && xkbt.MacroHW_scr[i].MacroState == MWLib.MacroState.Released)
                        {
                            MC.Add(xkbt.MacroHW_scr[i]);
                        }

                    }
                    for (int i = 0; i < xkbt.MacroHW_scr.Count; ++i)
                    {

                        if (xkbt.MacroHW_scr[i].Layer.DisplayName == "Layer_2" && xkbt.MacroHW_scr[i].MacroState == MWLib.MacroState.Pressed)
                        {
                            MC.Add(xkbt.MacroHW_scr[i]);
                        }

                    }
                    for (int i = 0; i < xkbt.MacroHW_scr.Count; ++i)
                    {

                        if (xkbt.MacroHW_scr[i].Layer.DisplayName == "Layer_2" && xkbt.MacroHW_scr[i].MacroState == MWLib.MacroState.Released)
                        {
                            MC.Add(xkbt.MacroHW_scr[i]);
                        }

                    }
                    for (int i = 0; i < MC.Count; ++i)
                    {
                        xkbt.MacroHW_scr[i] = MC[i];
                    }
                }



                // ConstructScript writes the new xd.ScriptSource first, so UpdateSelectedDevice
                // and the refreshes that follow see the rebuilt script.
                fm.ConstructScript(ref xkbt);
                UpdateSelectedDevice(xkbt, true);
                fm.UpdateScriptInfo();
                fm.ImageMapsRefresh();
            }



        }

        // set the user interface
        private static Point SetProgramUILoc()
        {
            // A last location of (0,0) is treated as the editor never having been opened. The
            // editor is then placed under the layer combo box.
            var screen = Screen.FromControl(fm);

            // if the user has not opened the macro window USE THE PARENT LOCATION

            if ((MacroWindLastLoc.X == 0 && MacroWindLastLoc.Y == 0))
            {
                // X is the form's X plus the combo's and panel's left offsets plus 10. Y is the
                // form's Y plus the combo's Y, 30, the panel's top and the panel's height, which
                // places it just below the top panel.
                return new Point(fm.Location.X + fm.comboBoxLayer.Left + fm.panelTop.Left + 10, fm.Location.Y + fm.comboBoxLayer.Location.Y + 30 + fm.panelTop.Top + fm.panelTop.Height);
            }
            else
            {
                return MacroWindLastLoc;
            }
        }

        // set the form size
        private static Size SetProgramUISize(Size formSize)
        {

            // The remembered size is used only when both dimensions are positive. Otherwise the
            // caller's default size is returned.
            if (MacroWindLastSize.Height > 0 && MacroWindLastSize.Width > 0)
            {
                return MacroWindLastSize;
            }
            else
            {
                return formSize;
            }
        }

        // detect the program interface
        private static Type GetProgInterface(string guint)
        {

            // Loads ControlLib.dll from the application base directory. Assembly.LoadFrom throws
            // when the file cannot be loaded instead of returning null.
            Assembly asm = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ControlLib.dll"));

            if (asm != null)
            {

                asm.GetTypes();

                // Returns the first class whose name starts with "ProgInterface" and ends with "_"
                // plus guint. For example, guint "X" matches "ProgInterface_X". Types are walked
                // in the order GetTypes returns them.
                foreach (Type t_uii in asm.GetTypes())
                {
                    if (t_uii.IsClass)
                    {

                        if (t_uii.Name.StartsWith("ProgInterface"))
                        {

                            if (t_uii.Name.EndsWith("_" + guint))
                            {

                                return t_uii;
                            }
                        }
                    }
                }

            }

            // Null means no class in ControlLib.dll matched the name pattern.
            return null;

        }




    }
}
