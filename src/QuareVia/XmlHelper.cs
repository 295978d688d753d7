using System.Xml;

namespace QuareVia
{
	/// <summary>
	/// Reading and writing of the XML saves. The getters return false when the value is missing or
	/// unreadable, and then still set the out value: empty string, 0 or false.
	/// </summary>
	public static class XmlHelper
	{
		/// <summary>
		/// Loads the file; throws if it cannot be read or parsed.
		/// </summary>
		public static XmlDocument OpenDocument(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			return doc;
		}

		public static void SetAttribute(XmlDocument doc, XmlElement element, string name, string value)
		{
			XmlAttribute attribute = doc.CreateAttribute(name);
			attribute.Value = value;
			element.Attributes.Append(attribute);
		}

		/// <summary>
		/// Creates the element, appends it to parent and returns it.
		/// </summary>
		public static XmlElement AppendElement(XmlDocument doc, XmlElement parent, string name)
		{
			XmlElement element = doc.CreateElement(name);
			parent.AppendChild(element);
			return element;
		}

		/// <summary>
		/// The first direct child element with that name.
		/// </summary>
		public static bool GetElement(XmlElement parent, string name, out XmlElement element)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				if (node is XmlElement && node.Name == name)
				{
					element = (XmlElement)node;
					return true;
				}
			}
			element = null;
			return false;
		}

		public static bool GetAttributeString(XmlElement element, string name, out string value)
		{
			if (element.HasAttribute(name))
			{
				value = element.GetAttribute(name);
				return true;
			}
			value = "";
			return false;
		}

		public static bool GetAttributeInt(XmlElement element, string name, out int value)
		{
			return int.TryParse(element.GetAttribute(name), out value);
		}

		/// <summary>
		/// Reads True and False as written by bool.ToString, in any case.
		/// </summary>
		public static bool GetAttributeBoolean(XmlElement element, string name, out bool value)
		{
			return bool.TryParse(element.GetAttribute(name), out value);
		}
	}
}
