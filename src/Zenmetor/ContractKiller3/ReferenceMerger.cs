/*
 * Merges several reference XML files into one document: a new XML declaration and reference root
 * receive deep copies of every table under each file's reference root, in file order. The
 * declaration before the root is what the reference parser's sibling search needs, and because
 * that parser merges records by id, a later file's record updates an earlier one with the same
 * class and id.
 */
using System.Xml;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ReferenceMerger : MonoBehaviour
    {
        private const string ROOT_NODE_NAME = "reference";
        private const string TABLE_NODE_NAME = "table";

        public static XmlDocument Merge(string[] filenames)
        {
            XmlNode rootNode;
            XmlDocument doc = CreateOutputXML(out rootNode);

            foreach (string filename in filenames)
            {
                AppendTables(filename, doc, rootNode);
            }

            return doc;
        }

        private static XmlDocument CreateOutputXML(out XmlNode rootNode)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));

            rootNode = doc.CreateElement(ROOT_NODE_NAME);
            doc.AppendChild(rootNode);

            return doc;
        }

        private static void AppendTables(string fromConfig, XmlDocument toDoc, XmlNode toNode)
        {
            XmlDocument fromDoc = XmlUtils.Load(fromConfig);
            XmlNode rootNode = fromDoc.SelectSingleNode(ROOT_NODE_NAME);
            foreach (XmlNode table in rootNode.SelectNodes(TABLE_NODE_NAME))
            {
                toNode.AppendChild(toDoc.ImportNode(table, true));
            }
        }
    }
}
