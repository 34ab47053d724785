/*
 * Describes one button for XML serialization as a single element. Its attributes carry a name,
 * display text, image, report byte and bit, GUI interface number, CID, a hardware-mode flag, a
 * virtual flag and two x/y points. Properties only copy to and from private fields; no value is
 * checked or derived.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class Button
	{
		public Button(){ } // Required parameterless constructor

		/// <summary>
		/// Defaults to true, so an element without the HardwareModeAvaliable attribute reads as
		/// available; the Virtual flag below defaults to false. The attribute name's spelling must
		/// match the XML exactly for the value to be read.
		/// </summary>
		private bool HWModeAvaliable = true;

		/// <summary>
		/// String fields start empty, so a new button writes empty Name, Image and Text attributes
		/// rather than omitting them.
		/// </summary>
		private string ButtonName		= "";
		
		private string ButtonImage		= "";
		
		private string DisplayText		= "";
		
		private bool virtualButton		= false;

		private byte ButtonByte;

		private byte ButtonBit;

		private byte ButtonGUI;

		/// <summary>
		/// Coordinates are ushort, 0..65535; an XML value that is negative or larger than that
		/// fails to deserialize.
		/// </summary>
		private ushort X1;

		private ushort X2;

		private ushort Y1;

		private ushort Y2;

		private ushort ButtonCID;

		//Attributes
		[System.Xml.Serialization.XmlAttributeAttribute("Name")]
		public string Name
		{
			get
			{
				return this.ButtonName;
			}
			set
			{
				this.ButtonName = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Text")]
		public string Text
		{
			get
			{
				return this.DisplayText;
			}
			set
			{
				this.DisplayText = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("HardwareModeAvaliable")]
		public bool HardwareModeAvaliable
		{
			get
			{
				return this.HWModeAvaliable;
			}
			set
			{
				this.HWModeAvaliable = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Virtual")]
		public bool Virtual
		{
			get
			{
				return this.virtualButton;
			}
			set
			{
				this.virtualButton = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Image")]
		public string Image
		{
			get
			{
				return this.ButtonImage;
			}
			set
			{
				this.ButtonImage = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("GUIinterface")]
		public byte GUIinterface
		{
			get
			{
				return this.ButtonGUI;
			}
			set
			{
				this.ButtonGUI = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute("Byte")]
		public byte Byte
		{
			get
			{
				return this.ButtonByte;
			}
			set
			{
				this.ButtonByte = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Bit")]
		public byte Bit
		{
			get
			{
				return this.ButtonBit;
			}
			set
			{
				this.ButtonBit = value;
			}
		}

		/// <summary>
		/// The property name is lower-case cid, but the XML attribute is CID, the same attribute
		/// name that Analog and StringDataByte use.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("CID")]
		public ushort cid
		{
			get
			{
				return this.ButtonCID;
			}
			set
			{
				this.ButtonCID = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("x1")]
		public ushort x1
		{
			get
			{
				return this.X1;
			}
			set
			{
				this.X1 = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("y1")]
		public ushort y1
		{
			get
			{
				return this.Y1;
			}
			set
			{
				this.Y1 = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("x2")]
		public ushort x2
		{
			get
			{
				return this.X2;
			}
			set
			{
				this.X2 = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("y2")]
		public ushort y2
		{
			get
			{
				return this.Y2;
			}
			set
			{
				this.Y2 = value;
			}
		}
	}
}
