/*
 * Describes one analog control for XML serialization as a single element. Its attributes carry a
 * report byte, Cal and Val values, a display name and image, a GUI interface number, a CID and
 * four x/y point pairs. Scroller inherits every attribute unchanged, so it reads and writes the
 * same shape under its own element name.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MWLib
{
	[System.SerializableAttribute()]
	public class Analog
	{
		public Analog(){} // Required parameterless constructor
		
		/// <summary>
		/// Cal and Val start at -1, so an element read without the Cal or Val attribute keeps -1.
		/// As sbyte they hold -128..127, and an XML value outside that range makes deserialization
		/// fail.
		/// </summary>
		private sbyte _cal = -1;
		
		private sbyte _val = -1;
		
		private byte _byte;
		
		/// <summary>
		/// Name and Image start empty rather than null, so a new instance is written with empty
		/// attributes instead of leaving them out.
		/// </summary>
		private string _name = "", _image = "";
		
		private byte _gui;
		
		private ushort _cid;

		/// <summary>
		/// The coordinate fields are upper-case while the properties and XML attribute names are
		/// lower-case; for example, field X1 is written as attribute x1. As ushort they hold
		/// 0..65535.
		/// </summary>
		private ushort X1;

		private ushort X2;

		private ushort Y1;

		private ushort Y2;

		private ushort X3;

		private ushort Y3;

		private ushort X4;

		private ushort Y4;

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

		[System.Xml.Serialization.XmlAttributeAttribute("Image")]
		public string Image
		{
			get
			{
				return this._image;
			}
			set
			{
				this._image = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("CID")]
		public ushort CID
		{
			get
			{
				return this._cid;
			}
			set
			{
				this._cid = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Name")]
		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("GUIinterface")]
		public byte GUIinterface
		{
			get
			{
				return this._gui;
			}
			set
			{
				this._gui = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Cal")]
		public sbyte Cal
		{
			get
			{
				return this._cal;
			}
			set
			{
				this._cal = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Val")]
		public sbyte Val
		{
			get
			{
				return this._val;
			}
			set
			{
				this._val = value;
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

		[System.Xml.Serialization.XmlAttributeAttribute("x3")]
		public ushort x3
		{
			get
			{
				return this.X3;
			}
			set
			{
				this.X3 = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("y3")]
		public ushort y3
		{
			get
			{
				return this.Y3;
			}
			set
			{
				this.Y3 = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("x4")]
		public ushort x4
		{
			get
			{
				return this.X4;
			}
			set
			{
				this.X4 = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute("y4")]
		public ushort y4
		{
			get
			{
				return this.Y4;
			}
			set
			{
				this.Y4 = value;
			}
		}
	}

	/// <summary>
	/// Adds no members. It lets GeneralData keep a separate Scrollers list whose items serialize
	/// with exactly the Analog attributes.
	/// </summary>
	[System.SerializableAttribute()]
	public class Scroller : Analog
	{

	}
}
