/*
 * Declares a WCF service contract whose operations report two boolean states, open a programming
 * interface for one XKButton, refresh an application list, push a list of DevItem entries and
 * close.
 */
using System.Collections.Generic;
using System.ServiceModel;

using MWLib;

namespace MW3r
{
    [ServiceContract]
    public interface IMacroWorks3g
    {
        #region Generic Data Transfer
        [OperationContract]
        bool isProgramming();
        [OperationContract]
        bool isGUIFocused();

        #endregion

        #region MacroWorks3g Methods

        [OperationContract]
        void OpenProgInterface(XKButton xkbutton);

        [OperationContract]
        void UpdateAppList();
        [OperationContract]
        void DeviceListUpdate(List<DevItem> items);

        [OperationContract]
        void PCloseGUI();

        #endregion
    }
}
