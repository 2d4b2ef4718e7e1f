// Stand-in for Windows.Data.Xml.Dom of the Windows Runtime, the XML document model of toast content,
// with the members the toast plug-in calls, kept in a System.Xml document.
namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        IXmlNode AppendChild(IXmlNode newChild);
        XmlDocument OwnerDocument { get; }
        XmlNamedNodeMap Attributes { get; }
        object NodeValue { get; set; }
    }

    /// <summary>
    /// The IXmlNode members shared by every node, over the System.Xml node that holds it.
    /// </summary>
    public abstract class XmlNodeBase : IXmlNode
    {
        internal readonly System.Xml.XmlNode Node;

        internal XmlNodeBase(System.Xml.XmlNode node)
        {
            Node = node;
        }

        public IXmlNode AppendChild(IXmlNode newChild) => Wrap(Node.AppendChild(((XmlNodeBase)newChild).Node));

        public XmlDocument OwnerDocument => (Node.OwnerDocument as XmlDocument.Content)?.Owner;

        public XmlNamedNodeMap Attributes => Node.Attributes == null ? null : new XmlNamedNodeMap(Node.Attributes);

        public object NodeValue
        {
            get { return Node.Value; }
            set { Node.Value = (string)value; }
        }

        internal static IXmlNode Wrap(System.Xml.XmlNode node)
        {
            if (node == null)
                return null;
            return node is System.Xml.XmlElement ? new XmlElement((System.Xml.XmlElement)node) : (IXmlNode)new OtherNode(node);
        }

        /// <summary>
        /// Text and attribute nodes, which the callers reach only as IXmlNode.
        /// </summary>
        private sealed class OtherNode : XmlNodeBase
        {
            internal OtherNode(System.Xml.XmlNode node) : base(node) { }
        }
    }

    public sealed class XmlDocument : XmlNodeBase
    {
        /// <summary>
        /// The System.Xml document, which knows the document it stands for, so that nodes can give
        /// their OwnerDocument.
        /// </summary>
        internal sealed class Content : System.Xml.XmlDocument
        {
            internal XmlDocument Owner;
        }

        public XmlDocument() : base(new Content())
        {
            Xml.Owner = this;
        }

        private Content Xml => (Content)Node;

        public XmlElement DocumentElement => Xml.DocumentElement == null ? null : new XmlElement(Xml.DocumentElement);

        public void LoadXml(string xml) => Xml.LoadXml(xml);

        public string GetXml() => Xml.OuterXml;

        public XmlElement CreateElement(string tagName) => new XmlElement(Xml.CreateElement(tagName));

        public IXmlNode CreateTextNode(string data) => Wrap(Xml.CreateTextNode(data));

        public XmlNodeList GetElementsByTagName(string tagName) => new XmlNodeList(Xml.GetElementsByTagName(tagName));
    }

    public sealed class XmlElement : XmlNodeBase
    {
        internal XmlElement(System.Xml.XmlElement element) : base(element) { }

        /// <summary>
        /// The attribute's value, or an empty string when the element has no such attribute.
        /// </summary>
        public string GetAttribute(string attributeName) => ((System.Xml.XmlElement)Node).GetAttribute(attributeName);

        public void SetAttribute(string attributeName, string attributeValue) => ((System.Xml.XmlElement)Node).SetAttribute(attributeName, attributeValue);
    }

    public sealed class XmlNodeList
    {
        private readonly System.Xml.XmlNodeList list;

        internal XmlNodeList(System.Xml.XmlNodeList list)
        {
            this.list = list;
        }

        public uint Length => (uint)list.Count;

        public IXmlNode this[int index] => XmlNodeBase.Wrap(list[index]);
    }

    public sealed class XmlNamedNodeMap
    {
        private readonly System.Xml.XmlNamedNodeMap map;

        internal XmlNamedNodeMap(System.Xml.XmlNamedNodeMap map)
        {
            this.map = map;
        }

        public IXmlNode GetNamedItem(string name) => XmlNodeBase.Wrap(map.GetNamedItem(name));
    }
}
