/*
 * Helpers that load an XML document from a text asset and read attribute or child-tag values from
 * nodes. The typed getters convert with Utils.ChangeType and, on any failure, report the exception
 * and return default(T) instead of throwing.
 */
using System;
using System.Xml;

namespace Zenmetor.ContractKiller3
{
    public static class XmlUtils
    {
        /// <summary>
        /// Returns null if the asset is missing. The text is trimmed first, so leading whitespace
        /// can't end up before an XML declaration. With XmlResolver null, external resources such
        /// as DTDs are not fetched. Malformed XML still throws from LoadXml.
        /// </summary>
        public static XmlDocument Load(string filename)
        {
            string xml = null;

			UnityEngine.TextAsset asset = Utils.Load(filename) as UnityEngine.TextAsset;

			if(asset != null)
			{
				xml = asset.text.Trim();
			}

            if (xml == null) 
                return null;

            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return doc;
        }

        public static T GetAttributeAs<T>(XmlNode node, string name)
        {
			T result = default(T);

			try
			{
            	string attribute = GetAttribute(node, name);
				result = Utils.ChangeType<T>(attribute);
			}
			catch(Exception ex)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
			}

			return result;
        }

        /// <summary>
        /// The attribute indexer returns null for a missing name, so an absent attribute makes this
        /// throw.
        /// </summary>
        public static string GetAttribute(XmlNode node, string name)
        {
			XmlAttribute attribute = node.Attributes[name];
            return attribute.Value;
        }
        
        public static T GetValueAs<T>(XmlNode node, string name)
        {
			T result = default(T);

			try
			{
            	string value = GetValue(node, name);
            	result = Utils.ChangeType<T>(value);
			}
			catch(Exception ex)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
			}

			return result;
        }

        /// <summary>
        /// Reads the "value" attribute of the first matching child. For example, under a node
        /// containing &lt;speed value="3"/&gt;, GetValue(node, "speed") returns "3". No matching
        /// child makes GetAttribute throw.
        /// </summary>
        public static string GetValue(XmlNode node, string name)
        {
			return GetAttribute(FindTag(node, name), "value");
        }
                
        /// <summary>
        /// SelectNodes takes an XPath expression, so name may be any relative path, not only a tag
        /// name.
        /// </summary>
        public static XmlNode FindTag(XmlNode node, string name)
        {
            var nodes = node.SelectNodes(name);

            if (nodes != null && nodes.Count > 0)
            {
                return nodes[0];
            }

            return null;
        }
    }
}
