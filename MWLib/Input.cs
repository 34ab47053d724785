/*
 * Holds five child elements, GeneralData, DeviceState, Descriptor, Acknowledgement and DumpEeprom,
 * each a separate object created with the INPUT instance. Device exposes it as its Input element,
 * so a document missing some of these children still leaves the default, empty object in place.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class INPUT
	{
		public INPUT(){ } // Required parameterless constructor

		/// <summary>
		/// Each section is owned by this INPUT; setting a property replaces the object outright.
		/// </summary>
		private GeneralData _GeneralData = new GeneralData();

		private DeviceState _DeviceState = new DeviceState();

		private Descriptor _Descriptor = new Descriptor();

		private Acknowledgement _Acknowledgement = new Acknowledgement();

		private DumpEeprom _DumpEeprom = new DumpEeprom();

		[System.Xml.Serialization.XmlElement("GeneralData")]
		public GeneralData generalData
		{
			get
			{
				return this._GeneralData;
			}
			set
			{
				this._GeneralData = value;
			}
		}

		[System.Xml.Serialization.XmlElement("DeviceState")]
		public DeviceState deviceState
		{
			get
			{
				return this._DeviceState;
			}
			set
			{
				this._DeviceState = value;
			}
		}

		[System.Xml.Serialization.XmlElement("Descriptor")]
		public Descriptor descriptor
		{
			get
			{
				return this._Descriptor;
			}
			set
			{
				this._Descriptor = value;
			}
		}

		[System.Xml.Serialization.XmlElement("Acknowledgement")]
		public Acknowledgement acknowledgement
		{
			get
			{
				return this._Acknowledgement;
			}
			set
			{
				this._Acknowledgement = value;
			}
		}

		[System.Xml.Serialization.XmlElement("DumpEeprom")]
		public DumpEeprom dumpEeprom
		{
			get
			{
				return this._DumpEeprom;
			}
			set
			{
				this._DumpEeprom = value;
			}
		}
	}
}
