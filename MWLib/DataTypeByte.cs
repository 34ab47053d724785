/*
 * Pairs a byte position with a string value as two attributes, Byte and Value. Value starts null,
 * so an unset Value is left out of the written XML.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class DataTypeByte
	{
		public DataTypeByte(){ } // Required parameterless constructor

		private byte DataByte;

		private string DataValue;

		[System.Xml.Serialization.XmlAttributeAttribute("Byte")]
		public byte Byte
		{
			get
			{
				return this.DataByte;
			}
			set
			{
				this.DataByte = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Value")]
		public string Value
		{
			get
			{
				return this.DataValue;
			}
			set
			{
				this.DataValue = value;
			}
		}
	}
}
