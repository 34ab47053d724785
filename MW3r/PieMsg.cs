/*
 * Bundles a device info array, a CID, an integer value and a state object into one message object
 * passed around together.
 */
using System;

namespace MW3r
{
    public class PieMsg
    {
        public int[] _DevInfo;
        public int _CID;
        public int _Val;
        public Object _StateVal;
        public PieMsg(int[] DevInfo, int CID, int val, Object StateVal)
        { 
            _DevInfo = DevInfo;
            _CID = CID;
            _Val = val;
            _StateVal = StateVal;
        }
    }
}
