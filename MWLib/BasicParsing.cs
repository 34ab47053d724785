using System;
using System.Collections.Generic;

namespace MWLib
{
    #region Helper classes

    /// <summary>
    /// This class "connects" device input report name (string) with report ID byte and reportvalue (byte)
    /// </summary>
    public class InputType
    {
        /// <summary>
        /// Keys are report names, and a duplicate name makes Add throw. The inner list maps each
        /// report value byte to its hex string and is kept sorted by that byte.
        /// </summary>
        private SortedList<string, SortedList<byte, string>> _InputReport = new SortedList<string, SortedList<byte, string>>();

        /// <summary>
        /// For research purposes union input info class
        /// </summary>
        public SortedList<string, SortedList<byte, string>> InputReport
        {
            // Input report Name
            // Input report Value, input report hex string
            get { return _InputReport; }
            // The whole list is replaced with no null check, so after assigning null the getter
            // returns null.
            set { _InputReport = value; }
        }


    }

    /// <summary>
    /// Class holds information for output report info
    /// </summary>
    public class OutputType
    {
        private byte _ReportIDByte;
        private byte _ReportValue;

        /// <summary>
        /// Keyed by report name with the default string comparer, so a duplicate name makes Add
        /// throw.
        /// </summary>
        private SortedList<string, OutputBytes> _OutputReport = new SortedList<string, OutputBytes>();

        /// <summary>
        /// For research purposes union output info class
        /// </summary>
        public SortedList<string, OutputBytes> OutputReport
        {
            get { return _OutputReport; }
            // There is no null check here, so assigning null makes the getter return null.
            set { _OutputReport = value; }
        }

        /// <summary>
        /// Report ID byte
        /// </summary>
        public byte ReportIDByte
        { get { return _ReportIDByte; } set { _ReportIDByte = value; } }

        /// <summary>
        /// Report ID Value
        /// </summary>
        public byte ReportValue
        { get { return _ReportValue; } set { _ReportValue = value; } }
    }


    /// <summary>
    /// Time stamp bytes in order info
    /// </summary>
    public class TimeStampData
    {
        /// <summary>
        /// There is no setter, so callers fill this list in place, and insertion order is the byte
        /// order.
        /// </summary>
        private List<byte> _bytesInOrder = new List<byte>();

        /// <summary>
        /// List of bytes in order of time stamp
        /// </summary>
        public List<byte> BytesInOrder { get { return _bytesInOrder; } }
    }


    /// <summary>
    /// Hold information about descriptor (returned from Dump)
    /// </summary>
    public class DescriptorInfo
    {
        /// <summary>
        /// These are sbyte, so they range from -128 to 127. They start at 0, unlike the -1 defaults
        /// in the output classes.
        /// </summary>
        private sbyte _Byte;
        private sbyte _Bit;
        private string _Name = "";

        /// <summary>
        /// Get or set byte info for descriptor information
        /// </summary>
        public sbyte Byte { get { return _Byte; } set { _Byte = value; } }

        /// <summary>
        /// Get or set bit info for descriptor information
        /// </summary>
        public sbyte Bit { get { return _Bit; } set { _Bit = value; } }

        /// <summary>
        /// Get or set name info for descriptor information
        /// </summary>
        public string Name { get { return _Name; } set { _Name = value; } }

    }

    #endregion
    #region Output Bytes classes

    /// <summary>
    /// Wrapper for control and command bytes
    /// </summary>
    public class OutputBytes
    {
        /// <summary>
        /// These initial lists are always replaced by the constructor, which is the only one.
        /// </summary>
        private List<OutputCommandBytes> commandbytes = new List<OutputCommandBytes>();
        private List<OutputControlBytes> controlbytes = new List<OutputControlBytes>();

        /// <summary>
        /// Constructor
        /// </summary>
        public OutputBytes(List<OutputCommandBytes> commBytes, List<OutputControlBytes> contBytes)
        {
            // The caller's lists are stored by reference, so later edits by the caller show here.
            // A null argument stays null.
            commandbytes = commBytes;
            controlbytes = contBytes;
        }

        /// <summary>
        /// Returns command bytes
        /// </summary>
        public List<OutputCommandBytes> CommandBytes { get { return commandbytes; } set { commandbytes = value; } }

        /// <summary>
        /// Return controll bytes
        /// </summary>
        public List<OutputControlBytes> ControlBytes { get { return controlbytes; } set { controlbytes = value; } }
    }

    /// <summary>
    /// Output command bytes class
    /// </summary>
    public class OutputCommandBytes
    {
        /// <summary>
        /// The constructor always overwrites these -1 defaults.
        /// </summary>
        private int _Byte = -1;
        private int _Value = -1;
        private string _Name = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public OutputCommandBytes(int _byte, int _value, string _name)
        {
            this._Byte = _byte;
            this._Value = _value;
            this._Name = _name;
        }

        /// <summary>
        /// Get or set byte
        /// </summary>
        public int Byte { get { return _Byte; } set { _Byte = value; } }

        /// <summary>
        /// Get or set value
        /// </summary>
        public int Value { get { return _Value; } set { _Value = value; } }

        /// <summary>
        /// Get or set name
        /// </summary>
        public string Name { get { return _Name; } set { _Name = value; } }
    }

    /// <summary>
    /// Class holds control bits for given command byte
    /// Hold Control ID for each command - needed for status flags
    /// </summary>
    public class OutputControlBytes
    {
        private int _Byte = -1;
        private int _Bit = -1;
        private int _Value = -1;
        private string _Name = "";
        /// <summary>
        /// As a ushort this holds 0 to 65535.
        /// </summary>
        private ushort _CID;

        /// <summary>
        /// Constructor
        /// </summary>
        public OutputControlBytes(int _byte, int _bit, int _value, string _name, ushort _cid)
        {
            // The parameter order is byte, bit, value, name, cid, and bit comes before value.
            // OutputCommandBytes takes byte, value, name instead.
            _Byte = _byte;
            _Bit = _bit;
            _Value = _value;
            _Name = _name;
            _CID = _cid;
        }

        /// <summary>
        /// Get or set name of bit settings
        /// </summary>
        public string Name { get { return _Name; } set { _Name = value; } }

        /// <summary>
        /// Get or set byte of bit settings
        /// </summary>
        public int Byte { get { return _Byte; } set { _Byte = value; } }

        /// <summary>
        /// Get or set value of bit settings
        /// </summary>
        public int Value { get { return _Value; } set { _Value = value; } }

        /// <summary>
        /// Get or set bit of bit settings
        /// </summary>
        public int Bit { get { return _Bit; } set { _Bit = value; } }

        /// <summary>
        /// Get or set control id for given command byte
        /// </summary>
        public ushort Cid { get { return _CID; } set { _CID = value; } }
    }

    #endregion
}
