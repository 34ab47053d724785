/*
 * Names one image for the device's XKImages list through lower-case groupID, name and path
 * attributes. No constructor is declared, so the implicit parameterless one lets XmlSerializer
 * create it.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace MWLib
{
	[Serializable]
	public class XKImage
	{
		private string _name;
		private string _path;
		private string _groupid;
		
		[System.Xml.Serialization.XmlAttributeAttribute("groupID")]
		public string groupID
		{
			get { return _groupid; }
			set { _groupid = value; }
		}
		
		[System.Xml.Serialization.XmlAttribute("name")]
		public string name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		[System.Xml.Serialization.XmlAttribute("path")]
		public string path
		{
			get { return _path; }
			set { _path = value; }
		}
		
	}
}
