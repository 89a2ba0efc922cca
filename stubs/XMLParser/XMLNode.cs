// Stand-in for the small XML parser library that the level loader reads (XMLNode, XMLNodeList,
// XMLParser), built on System.Xml. An element is an XMLNode: "@attr" -> attribute value,
// "_text" -> its text, "_name" -> its tag, and each child tag -> an XMLNodeList of those
// children in document order. Parse gives a root node holding the document element's list, so a
// path starts with the root tag: GetNode("map>0>layer>2"), GetNodeList("map>0>layer"),
// GetValue("@name"), GetValue("map>0>@width"). Path steps are split on '>', a number indexing a
// list; a missing step gives null.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;

public class XMLNode : Hashtable
{
	public XMLNode GetNode(string path)
	{
		return Walk(path) as XMLNode;
	}

	public XMLNodeList GetNodeList(string path)
	{
		return Walk(path) as XMLNodeList;
	}

	public string GetValue(string path)
	{
		object value = Walk(path);
		return value == null ? null : value as string ?? value.ToString();
	}

	object Walk(string path)
	{
		if (path == null) return null;
		object cur = this;
		foreach (string step in path.Split('>'))
		{
			if (cur is XMLNodeList list)
			{
				int index;
				if (!int.TryParse(step, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) || index < 0 || index >= list.Count) return null;
				cur = list[index];
			}
			else if (cur is XMLNode node)
			{
				cur = node[step];
			}
			else
			{
				return null;
			}
			if (cur == null) return null;
		}
		return cur;
	}
}

public class XMLNodeList : ArrayList
{
}

public class XMLParser
{
	public XMLNode Parse(string content)
	{
		XMLNode root = new XMLNode();
		if (string.IsNullOrEmpty(content)) return root;
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(content.TrimStart('\uFEFF'));
		if (doc.DocumentElement != null) AddChild(root, doc.DocumentElement);
		return root;
	}

	static void AddChild(XMLNode parent, XmlElement element)
	{
		XMLNodeList list = parent[element.Name] as XMLNodeList;
		if (list == null)
		{
			list = new XMLNodeList();
			parent[element.Name] = list;
		}
		list.Add(Build(element));
	}

	static XMLNode Build(XmlElement element)
	{
		XMLNode node = new XMLNode();
		node["_name"] = element.Name;
		foreach (XmlAttribute attr in element.Attributes)
			node["@" + attr.Name] = attr.Value;
		StringBuilder text = new StringBuilder();
		foreach (XmlNode child in element.ChildNodes)
		{
			if (child is XmlElement e) AddChild(node, e);
			else if (child is XmlText || child is XmlCDataSection || child is XmlSignificantWhitespace) text.Append(child.Value);
		}
		node["_text"] = text.ToString().Trim();
		return node;
	}
}
