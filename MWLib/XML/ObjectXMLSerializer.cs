using System.IO;
using System.Xml.Serialization;

namespace MWLib.XML
{
		/// <summary>
		/// Loads and saves objects as XML documents with XmlSerializer.
		/// </summary>
		public static class ObjectXMLSerializer<T> where T : class
		{
				public static T Load(string path)
				{
						XmlSerializer serializer = new XmlSerializer(typeof(T));
						using (StreamReader reader = new StreamReader(path, true))
						{
								return (T)serializer.Deserialize(reader);
						}
				}

				public static void Save(T serializableObject, string path)
				{
						XmlSerializer serializer = new XmlSerializer(typeof(T));
						using (StreamWriter writer = new StreamWriter(path, false))
						{
								serializer.Serialize(writer, serializableObject);
						}
				}
		}
}
