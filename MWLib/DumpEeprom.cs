/*
 * Groups DataTypeByte entries under DataTypeBytes and DumpEepromData entries under DumpEepromDatas
 * for XML. Both lists start empty rather than null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class DumpEeprom
	{
		public DumpEeprom(){}

		private List<DataTypeByte> element_datatypebytes = new List<DataTypeByte>();

		private List<DumpEepromData> element_DumpEepromdata = new List<DumpEepromData>();

		[System.Xml.Serialization.XmlArray("DataTypeBytes")]
		[System.Xml.Serialization.XmlArrayItem(typeof(DataTypeByte))]
		public List<DataTypeByte> datatypebytes
		{
			get
			{
				return this.element_datatypebytes;
			}
			set
			{
				this.element_datatypebytes = value;
			}
		}

		/// <summary>
		/// The property DumpEepromByte maps to the wrapper DumpEepromDatas, whose items each carry
		/// a Name and a Byte that defaults to -1.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem(typeof(DumpEepromData))]
		[System.Xml.Serialization.XmlArray("DumpEepromDatas")]
		public List<DumpEepromData> DumpEepromByte
		{
			get
			{
				return this.element_DumpEepromdata;
			}
			set
			{
				this.element_DumpEepromdata = value;
			}
		}
	}
}
