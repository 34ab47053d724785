/*
 * Root of the XML device definition: XmlRoot makes Device the top-level Device element, with no
 * namespace. Its attributes hold a VID, a memory capacity, a name, a type and three feature flags.
 * Its child elements hold an INPUT section, an OUTPUT section, a list of XKImage entries and a
 * list of Mode entries. Every nested object and list is created with the instance, so code walking
 * down to input.generalData.buttons on a freshly built Device meets no null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MWLib
{
	/// <summary>
	/// Namespace="" keeps the Device root element unqualified when it is written and expected when
	/// it is read.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("Device", Namespace="", IsNullable=false)]
	public class Device
	{

		private int element_memorycapacity;

		/// <summary>
		/// VID starts at -1, so a document without a VID attribute leaves -1. MemoryCapacity starts
		/// at 0, and Name starts at null, which is omitted when written.
		/// </summary>
		private int element_vid = -1;

		private string element_name;

		private byte element_type;

		private bool element_rotatable;

		private bool element_multikey;

		private bool element_staticuid;
		
		private INPUT element_input = new INPUT();

		private OUTPUT element_output = new OUTPUT();
		
		private List<XKImage> element_images = new List<XKImage>();
		
		private List<Mode> element_modes = new List<Mode>();
		
		/// <summary>
		/// XmlSerializer uses this public parameterless constructor to build the root before
		/// filling in its attributes and children.
		/// </summary>
		public Device() {}
		
		[System.Xml.Serialization.XmlAttributeAttribute("VID")]
		public int VID
		{
			get
			{
				return this.element_vid;
			}
			set
			{
				this.element_vid = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("MemoryCapacity")]
		public int MemoryCapacity
		{
			get
			{
				return this.element_memorycapacity;
			}
			set
			{
				this.element_memorycapacity = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute("Name")]
		public string Name
		{
			get
			{
				return this.element_name;
			}
			set
			{
				this.element_name = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute("Type")]
		public byte Type
		{
			get
			{
				return this.element_type;
			}
			set
			{
				this.element_type = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Rotatable")]
		public bool Rotatable
		{
			get
			{
				return this.element_rotatable;
			}
			set
			{
				this.element_rotatable = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("StaticUID")]
		public bool StaticUID
		{
			get
			{
				return this.element_staticuid;
			}
			set
			{
				this.element_staticuid = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("MultiKey")]
		public bool MultiKey
		{
			get
			{
				return this.element_multikey;
			}
			set
			{
				this.element_multikey = value;
			}
		}
		
		[System.Xml.Serialization.XmlElement("Input")]
		public INPUT input
		{
			get
			{
				return this.element_input;
			}
			set
			{
				this.element_input = value;
			}
		}
		
		[System.Xml.Serialization.XmlElement("Output")]
		public OUTPUT output
		{
			get
			{
				return this.element_output;
			}
			set
			{
				this.element_output = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItem(typeof(XKImage))]
		[System.Xml.Serialization.XmlArray("XKImages")]
		public List<XKImage> images
		{
			get
			{
				return this.element_images;
			}
			set
			{
				this.element_images = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItem(typeof(Mode))]
		[System.Xml.Serialization.XmlArray("Modes")]
		public List<Mode> modes
		{
			get
			{
				return this.element_modes;
			}
			set
			{
				this.element_modes = value;
			}
		}
	}
}
