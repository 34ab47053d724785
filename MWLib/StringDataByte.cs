/*
 * Describes one entry in GeneralData's AsciiDataBytes list through four attributes: Name, Byte,
 * CID and Value.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class StringDataByte
	{
		public StringDataByte(){ } // Required parameterless constructor

		private string _name = "";

		private byte _byte;
		
		private ushort _cid;
		
		/// <summary>
		/// Value is an int that starts at -1, so an entry read without a Value attribute keeps -1.
		/// Name starts empty, and Byte and CID start at 0.
		/// </summary>
		private int _value = -1;

		[System.Xml.Serialization.XmlAttributeAttribute("Name")]
		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Byte")]
		public byte Byte
		{
			get
			{
				return this._byte;
			}
			set
			{
				this._byte = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute("CID")]
		public ushort CID
		{
			get
			{
				return this._cid;
			}
			set
			{
				this._cid = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute("Value")]
		public int Value
		{
			get { return this._value; }
			set { this._value = value; }
		}
	}
}
