/*
 * Implements IMacroWorks3r by passing each call to static state and methods on FormMain. An
 * XKDevice received from a client arrives as a deserialized copy. Most methods use it only as a
 * key (PID, UID, DevID) to find the matching instance in FormMain.XKdevices through
 * MW.GetXKDevice, then read or change that instance. The methods share static fields such as
 * selecteDevice and programming, so a change made by one call is seen by later calls.
 * MaxItemsInObjectGraph is raised to Int32.MaxValue so large device object graphs fit within the
 * serializer's item limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using MWLib;

namespace MW3r
{
    [ServiceBehavior(MaxItemsInObjectGraph = Int32.MaxValue)]
    public class MW3rPipe : IMacroWorks3r
    {
        public void SetSelectedDevice(XKDevice xkd)
        {
            // The selection is stored as the instance found in FormMain.XKdevices, not the copy
            // sent by the client, so later edits through other calls affect the selected device.
            MWLib.XKDevice xkdev = MWLib.MW.GetXKDevice(FormMain.XKdevices, xkd.PID, xkd.UID, xkd.DevID);

            FormMain.selecteDevice = xkdev;
        }


        public MWLib.XKDevice GetXKDevice(int pid, int uid, int devid)
        {
            return MWLib.MW.GetXKDevice(FormMain.XKdevices, pid, uid, devid);            
        }


        /// <summary>
        /// Returns three strings in the fixed order name, DevID, UID. For example, DevID 3 and UID
        /// 0 give the elements "3" and "0". Returns null when no device is selected.
        /// </summary>
        public string[] GetSelectedDeviceInfo()
        {
            if (FormMain.selecteDevice != null)
            {
                return new string[] { FormMain.selecteDevice.DeviceName, FormMain.selecteDevice.DevID.ToString(), FormMain.selecteDevice.UID.ToString() };
            }
            else
                return null;
        }
        public SortedList<string, string> GetAllDeviceInfoForAdvEditor()
        {
            return FormMain.GetDevicesForAdvEditor();
        }
        public List<string> GetAllDeviceInfo()
        {
            return FormMain.GetDevicesFromSysTray();
        }

        public void ConvertMW3Scripts(MWLib.XKDevice xkd)
        {
            ScrConvert.ConvertMW30Script(ref xkd);
        }

        public void updateProgramming(bool state)
        {
            FormMain.programming = state;
        }
        /// <summary>
        /// Does nothing when no device matches. The int CIDs are cast to ushort, so only their low
        /// 16 bits select the button.
        /// </summary>
        public void UpdateButtonStates(XKDevice xkd, int cid1, int cid2, bool ProgWndOpen1, bool ProgWndOpen2)
        {
            XKDevice device = MW.GetXKDevice(FormMain.XKdevices, xkd.PID, xkd.UID, xkd.DevID);

            if (device != null)
            {
                MW.GetXKButton(device, (ushort)cid1).ProgWndOpen = ProgWndOpen1;
                MW.GetXKButton(device, (ushort)cid2).ProgWndOpen = ProgWndOpen2;
            }
        }
        public void UpdateButtonState(XKDevice xkd, int cid, bool ProgWndOpen)
        {
            XKDevice device = MW.GetXKDevice(FormMain.XKdevices, xkd.PID, xkd.UID, xkd.DevID);

            if (device != null)
            {
                MW.GetXKButton(device, (ushort)cid).ProgWndOpen = ProgWndOpen;
            }
        }
        /// <summary>
        /// Copies the client's edits onto the stored device and returns that stored instance, or
        /// null when no device matches.
        /// </summary>
        public XKDevice UpdateSelectedDevice(XKDevice xkd, bool scriptUpdated)
        {
            XKDevice device = MW.GetXKDevice(FormMain.XKdevices, xkd.PID, xkd.UID, xkd.DevID);

            if (device != null)
            {
                device.DeviceWasConverted = xkd.DeviceWasConverted;
                device.ScriptSource = xkd.ScriptSource;

                // Buttons are matched by index, using the stored device's count as the bound. The
                // client's button list must therefore be in the same order and at least as long,
                // or indexing xkd fails.
                for (int i = 0; i < device.XKControl.XKbutton.Count(); i++)
                {
                    device.XKControl.XKbutton[i].MacroHW_scr = xkd.XKControl.XKbutton[i].MacroHW_scr;
                    device.XKControl.XKbutton[i].MacroSW = xkd.XKControl.XKbutton[i].MacroSW;
                    device.XKControl.XKbutton[i].MacroHW_dev = xkd.XKControl.XKbutton[i].MacroHW_dev;
                    device.XKControl.XKbutton[i].ProgWndOpen = xkd.XKControl.XKbutton[i].ProgWndOpen;
                    device.XKControl.XKbutton[i].BlockedHW = xkd.XKControl.XKbutton[i].BlockedHW;

                    // for multikeys
                    device.XKControl.XKbutton[i].MultiKeyHW = xkd.XKControl.XKbutton[i].MultiKeyHW;
                }

                // After the copy, the multikey, restricted-key and key-blocker setup below runs on
                // every call that finds a device, whether or not scriptUpdated is set.
                device.RotationDegree = xkd.RotationDegree;

                // The script is built into bytes first, because the device script file is written
                // from that result. Reversing the two calls would write stale data.
                if (scriptUpdated)
                {
                    // script source to byte[] to be use for the script file
                    FormMain.BuildDeviceScript(ref device, true);
                    
                    // update the device file;
                    MW.UpdateDeviceScriptFile(ref device);
                }

                // if MultiKeys were applied
                FormMain.InitializeMultiKeys(ref device);

                // if Restricted Keys were specified
                FormMain.InitializeRestrictedKeys(ref device);

                // if Key Blockers were specified
                FormMain.InitializeKeyBlockers(ref device);
            }

            return device;
        }
        public List<string[]> AdvEditorScrCompile(string devName, int PID, int UID, bool online, string ScrSource)
        {
            // The lookup uses the overload that takes PID, UID and the online flag instead of
            // DevID. It returns the compiler's output as a list of string arrays.
            XKDevice device = MW.GetXKDevice(FormMain.XKdevices,  PID, UID, online);

            return FormMain.BuildDeviceScript(ref device, ScrSource);
        }
        /// <summary>
        /// The two ref ints are filled by FormMain, and WCF carries them back to the client along
        /// with the bytes.
        /// </summary>
        public byte[] ReadDeviceBuffer_pi3(int DevId, ref int keymapstart, ref int layer2offset)
        {
            return FormMain.ReadDeviceBuffer_pi3(DevId, ref keymapstart, ref layer2offset);
        }
        public byte[] ReadDeviceBuffer_mw2(int DevId)
        {
            return FormMain.ReadDeviceBuffer_mw2(DevId);
        }
        public void WriteDeviceBuffer(XKDevice xkd, DeviceFirmware devFirmware)
        {
            XKDevice device = MW.GetXKDevice(FormMain.XKdevices, xkd.PID, xkd.UID, xkd.DevID);

            // Only the pi3 and mw2 values trigger a write. Any other DeviceFirmware value leaves
            // the device untouched.
            if (devFirmware == DeviceFirmware.pi3)
                FormMain.WriteDeviceBuffer_pi3(device);
            else if (devFirmware == DeviceFirmware.mw2)
                FormMain.WriteDeviceBuffer_mw2(device);
        }
        public Int32 WriteDeviceDatas(XKDevice xkd, List<byte> Wdata)
        {
            return FormMain.WriteDeviceData(MW.GetXKDevice(FormMain.XKdevices, xkd.PID, xkd.UID, xkd.DevID), Wdata);
        }

        public void PSetLED(XKDevice xkd, int CID, byte state)
        {
            XKDevice device = MW.GetXKDevice(FormMain.XKdevices, xkd.PID, xkd.UID, xkd.DevID);
            // The LED bits are set only when a matching device exists. Otherwise the call is
            // silently ignored.
            if (device != null)
                FormMain.SetLEDBits(device, CID, state);
        }
        public void PCleanupIcon()
        {
            FormMain.CleanupIcon();
        }

        public List<int> GetDeviceDescriptors(XKDevice xkd, List<string> DescNames)
        {
            return FormMain.GetDeviceDescriptor(MW.GetXKDevice(FormMain.XKdevices, xkd.PID, xkd.UID, xkd.DevID), DescNames);
        }
        public void GetAppSettings(ref string fontFamily, ref string ErrorLog, ref bool HWModeEnabled, ref bool WizardsEnabled, ref bool AdvEditorEnabled)
        {
            // When Ffont is null, fontFamily keeps the value the caller sent.
            if (FormMain.Ffont != null)
                fontFamily = ObjectCopier.Clone(FormMain.Ffont).FontFamily.Name;

            ErrorLog = ObjectCopier.Clone(FormMain.ErrLogType);
            HWModeEnabled = ObjectCopier.Clone(FormMain.HWModeEnabled);
            WizardsEnabled = ObjectCopier.Clone(FormMain.WizardsEnabled);
            AdvEditorEnabled = ObjectCopier.Clone(FormMain.AdvEditorEnabled);
        }
        /// <summary>
        /// Single-name form of GetDeviceDescriptors. It returns one Int32 for DescName instead of
        /// one value per name.
        /// </summary>
        public Int32 GetDeviceDescriptor(XKDevice xkd, string DescName)
        {
            return FormMain.GetDeviceDescriptor(MW.GetXKDevice(FormMain.XKdevices, xkd.PID, xkd.UID, xkd.DevID), DescName);
        }
    }
}
