/*
 * XmlNode lookups that scan attributes or direct children in order and match on Name, the
 * qualified name including any prefix. The attribute helpers read node.Attributes, which is null
 * on non-element nodes, so they need an element.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

namespace MelveTia {
	public static class XmlExtensions
	{
		public static bool HasAttribute(this XmlNode node, string atr)
		{
			for(int i=0; i!=node.Attributes.Count; i++)
				if(node.Attributes[i].Name == atr) return true;
			return false;
		}
		
		public static string GetAttribute(this XmlNode node, string atr)
		{
			for(int i=0; i!=node.Attributes.Count; i++)
				if(node.Attributes[i].Name == atr) return node.Attributes[i].Value;
			// Returns null when the attribute is absent.
			return null;
		}
		
		public static XmlNode GetChild(this XmlNode node, string child)
		{
			for(int i=0; i!=node.ChildNodes.Count; i++)
				if(node.ChildNodes[i].Name == child) return node.ChildNodes[i];
			// Only direct children are searched, and the first match wins.
			return null;
		}
		
		public static List<XmlNode> GetChildsWithName(this XmlNode node, string child)
		{
			var l = new List<XmlNode>();
			for(int i=0; i!=node.ChildNodes.Count; i++)
				if(node.ChildNodes[i].Name == child) l.Add(node.ChildNodes[i]);
			// Returns an empty list, never null, when nothing matches; matches keep document
			// order.
			return l;
		}
	}
}
