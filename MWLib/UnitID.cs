/*
 * Wraps a single Byte attribute, 0..255 and 0 by default, written as GeneralData's UnitID element.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class UnitID
	{
		public UnitID(){}

		private byte _byte;

		[System.Xml.Serialization.XmlAttributeAttribute("Byte")]
		public byte Byte
		{
			get { return _byte; }
			set { _byte = value; }
		}
	}
}
