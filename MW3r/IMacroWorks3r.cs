/*
 * Declares the WCF service contract that MW3rPipe implements. Its operations select and look up
 * XKDevice objects, update button and LED state, read and write raw device buffers, compile
 * scripts and return application settings. Several operations use ref parameters. WCF sends these
 * both ways, so the values the service sets go back to the caller.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using MWLib;

namespace MW3r
{
    [ServiceContract]
    public interface IMacroWorks3r
    {
        [OperationContract]
        void SetSelectedDevice(XKDevice xkd);
        [OperationContract]
        string[] GetSelectedDeviceInfo();
        [OperationContract]
        XKDevice GetXKDevice(int pid, int uid, int devid);
        [OperationContract]
        List<string> GetAllDeviceInfo();
        [OperationContract]
        SortedList<string, string> GetAllDeviceInfoForAdvEditor();
        [OperationContract]
        void updateProgramming(bool state);
        [OperationContract]
        XKDevice UpdateSelectedDevice(XKDevice xkd,  bool scriptUpdated);
        [OperationContract]
        void UpdateButtonStates(XKDevice xkd, int cid1, int cid2, bool ProgWndOpen1, bool ProgWndOpen2);
        [OperationContract]
        void UpdateButtonState(XKDevice xkd, int cid, bool ProgWndOpen);
        /// <summary>
        /// Returns the buffer bytes, and also returns keymapstart and layer2offset through the ref
        /// arguments.
        /// </summary>
        [OperationContract]
        byte[] ReadDeviceBuffer_pi3(int DevId, ref int keymapstart, ref int layer2offset);
        [OperationContract]
        byte[] ReadDeviceBuffer_mw2(int DevId);
        [OperationContract]
        List<int> GetDeviceDescriptors(XKDevice xkd, List<string> DescNames);
        [OperationContract]
        Int32 WriteDeviceDatas(XKDevice xkd, List<byte> Wdata);
        [OperationContract]
        void PSetLED(XKDevice device, int CID, byte state);
        [OperationContract]
        void PCleanupIcon();
        [OperationContract]
        void WriteDeviceBuffer(XKDevice xkd, DeviceFirmware devFirmware);
        [OperationContract]
        List<string[]> AdvEditorScrCompile(string devName, int PID, int UID, bool online, string ScrSource);
        /// <summary>
        /// Returns nothing directly. The service fills each ref argument, and the caller receives
        /// all five values.
        /// </summary>
        [OperationContract]
        void GetAppSettings(ref string fontFamily, ref string ErrorLog, ref bool HWModeEnabled, ref bool WizardsEnabled, ref bool AdvEditorEnabled);
        [OperationContract]
        Int32 GetDeviceDescriptor(XKDevice xkd, string DescName);
        [OperationContract]
        void ConvertMW3Scripts(MWLib.XKDevice xkd);
    }
}
