/*
 * Defines two entry types for XML lists: DescriptorData names a byte and a bit position, and
 * DumpEepromData names a byte position only. Both use -1 as the default position, so an attribute
 * absent from the XML leaves -1 in place.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class DescriptorData
	{
		public DescriptorData(){ } // Required parameterless constructor

		/// <summary>
		/// These sbyte fields hold -128..127; an XML Byte or Bit outside that range makes
		/// deserialization fail.
		/// </summary>
		private sbyte DataByte = -1;

		private sbyte DataBit = -1;

		private string DataName = "";

		[System.Xml.Serialization.XmlAttributeAttribute("Name")]
		public string Name
		{
			get
			{
				return this.DataName;
			}
			set
			{
				this.DataName = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Byte")]
		public sbyte Byte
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

		[System.Xml.Serialization.XmlAttributeAttribute("Bit")]
		public sbyte Bit
		{
			get
			{
				return this.DataBit;
			}
			set
			{
				this.DataBit = value;
			}
		}
	}

	[System.SerializableAttribute()]
	public class DumpEepromData
	{
		public DumpEepromData(){ } // Required parameterless constructor

		/// <summary>
		/// Uses the same -1 default as DescriptorData.Byte, without a bit field.
		/// </summary>
		private sbyte DataByte = -1;

		private string DataName = "";

		[System.Xml.Serialization.XmlAttributeAttribute("Name")]
		public string Name
		{
			get
			{
				return this.DataName;
			}
			set
			{
				this.DataName = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Byte")]
		public sbyte Byte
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
	}
}
