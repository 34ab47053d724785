/*
 * Holds one list of DataTypeByte entries, serialized inside a DataTypeBytes wrapper. The list is
 * created with the object, so it is empty rather than null until filled.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class DeviceState
	{
		public DeviceState(){}

		private List<DataTypeByte> element_datatypebytes = new List<DataTypeByte>();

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
	}
}
