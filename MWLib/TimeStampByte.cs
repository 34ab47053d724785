/*
 * Pairs a byte position with an Order number as two byte attributes, each 0..255 and both 0 by
 * default. GeneralData holds these in its TimeStampBytes list.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class TimeStampByte
	{
		public TimeStampByte(){}

		private byte _byte;
		
		private byte _order;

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

		[System.Xml.Serialization.XmlAttributeAttribute("Order")]
		public byte Order
		{
			get
			{
				return this._order;
			}
			set
			{
				this._order = value;
			}
		}
	}
}
