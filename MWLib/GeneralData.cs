/*
 * Belongs to INPUT as its GeneralData element and collects DataTypeByte entries, buttons,
 * scrollers, analogs, string entries, timestamp bytes and a single UnitID. Each collection
 * serializes as a wrapper element holding one child per item, named after the item type; for
 * example, Buttons contains Button elements. Every member is created with the object, so none is
 * null unless a caller assigns null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class GeneralData
	{
		public GeneralData(){} // Required parameterless constructor

		private List<DataTypeByte> element_datatypebytes = new List<DataTypeByte>();

		private List<Button> element_buttons = new List<Button>();

		private List<Scroller> element_scrollers = new List<Scroller>();

		private List<Analog> element_analogs = new List<Analog>();
		
		private List<StringDataByte> element_string = new List<StringDataByte>();

		private List<TimeStampByte> element_timestampdata = new List<TimeStampByte>();

		private UnitID _UnitID = new UnitID();
        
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

		[System.Xml.Serialization.XmlArrayItem(typeof(Button))]
		[System.Xml.Serialization.XmlArray("Buttons")]
		public List<Button> buttons
		{
			get
			{
				return this.element_buttons;
			}
			set
			{
				this.element_buttons = value;
			}
		}

		[System.Xml.Serialization.XmlArray("Scrollers")]
		[System.Xml.Serialization.XmlArrayItem(typeof(Scroller))]
		public List<Scroller> scrollers
		{
			get
			{
				return this.element_scrollers;
			}
			set
			{
				this.element_scrollers = value;
			}
		}

		[System.Xml.Serialization.XmlArray("Analogs")]
		[System.Xml.Serialization.XmlArrayItem(typeof(Analog))]
		public List<Analog> analogs
		{
			get
			{
				return this.element_analogs;
			}
			set
			{
				this.element_analogs = value;
			}
		}

		/// <summary>
		/// The XML wrapper is AsciiDataBytes, although the property is named stringDataBytes and
		/// the items are StringDataByte elements.
		/// </summary>
		[System.Xml.Serialization.XmlArray("AsciiDataBytes")]
		[System.Xml.Serialization.XmlArrayItem(typeof(StringDataByte))]
		public List<StringDataByte> stringDataBytes
		{
			get
			{
				return this.element_string;
			}
			set
			{
				this.element_string = value;
			}
		}

		/// <summary>
		/// UnitID is a single child element, not a list; a new GeneralData writes it with Byte 0.
		/// </summary>
		[System.Xml.Serialization.XmlElement("UnitID")]
		public UnitID unitID
		{
			get
			{
				return this._UnitID;
			}
			set
			{
				this._UnitID = value;
			}
		}

		/// <summary>
		/// Each TimeStampBytes item carries a Byte and an Order attribute, and the list keeps the
		/// order in which the XML lists them.
		/// </summary>
		[System.Xml.Serialization.XmlArray("TimeStampBytes")]
		[System.Xml.Serialization.XmlArrayItem(typeof(TimeStampByte))]
		public List<TimeStampByte> TimeStamp
		{
			get
			{
				return this.element_timestampdata;
			}
			set
			{
				this.element_timestampdata = value;
			}
		}
	}
}
