/*
 * Groups two lists for XML: DataTypeByte entries under DataTypeBytes and DescriptorData entries
 * under DescriptorDatas. Both lists are created with the object, so a new Descriptor exposes empty
 * lists rather than null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class Descriptor
	{
		public Descriptor(){}

		private List<DataTypeByte> element_datatypebytes = new List<DataTypeByte>();

		private List<DescriptorData> element_descriptordata = new List<DescriptorData>();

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
		/// The property name DescriptorByte differs from the XML wrapper name DescriptorDatas.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem(typeof(DescriptorData))]
		[System.Xml.Serialization.XmlArray("DescriptorDatas")]
		public List<DescriptorData> DescriptorByte
		{
			get
			{
				return this.element_descriptordata;
			}
			set
			{
				this.element_descriptordata = value;
			}
		}	
	}
}
