/*
 * Describes device modes. Each Mode has a name, display text, a PID, a default flag and a list of
 * Endpoint entries under an Endpoints wrapper, and each Endpoint carries only an ID and a name.
 * Values are copied straight between fields and XML attributes with no checks.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MWLib
{
	[System.SerializableAttribute]
	public class Mode
	{
		public Mode(){} // Required parameterless constructor

		/// <summary>
		/// PID starts at -1, so a mode read without a PID attribute keeps -1. Name and Display
		/// start null and are left out when written.
		/// </summary>
		private int pid = -1;

		private string name, display;
		
		private bool defaultmode;
		
		private List<Endpoint> element_endpoints = new List<Endpoint>();

		[System.Xml.Serialization.XmlAttribute("Name")]
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		[System.Xml.Serialization.XmlAttribute("Display")]
		public string Display
		{
			get
			{
				return this.display;
			}
			set
			{
				this.display = value;
			}
		}

		[System.Xml.Serialization.XmlAttribute("PID")]
		public int PID
		{
			get
			{
				return this.pid;
			}
			set
			{
				this.pid = value;
			}
		}

		[System.Xml.Serialization.XmlAttribute("Default")]
		public bool Default
		{
			get
			{
				return this.defaultmode;
			}
			set
			{
				this.defaultmode = value;
			}
		}

		[System.Xml.Serialization.XmlArray("Endpoints")]
		[System.Xml.Serialization.XmlArrayItem(typeof(Endpoint))]
		public List<Endpoint> Endpoints
		{
			get
			{
				return this.element_endpoints;
			}
			set
			{
				this.element_endpoints = value;
			}
		}
	}

	[System.SerializableAttribute]
	public class Endpoint
	{
		public Endpoint(){} // Required parameterless constructor

		/// <summary>
		/// ID is a string, not a number, so any text in the XML attribute is kept as it is.
		/// </summary>
		private string name, id;

		[System.Xml.Serialization.XmlAttribute("ID")]
		public string ID
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		[System.Xml.Serialization.XmlAttribute("Name")]
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}
	}
}
