/*
 * Stand-in for the WinRT XML DOM used to build toast content (Windows.Data.Xml.Dom; the host is
 * not available here), over System.Xml. Nodes handed out wrap System.Xml nodes; elements come as
 * XmlElement.
 */
namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        IXmlNode FirstChild { get; }
        IXmlNode ParentNode { get; }
        IXmlNode AppendChild(IXmlNode newChild);
        IXmlNode InsertBefore(IXmlNode newChild, IXmlNode referenceChild);
        IXmlNode RemoveChild(IXmlNode child);
    }

    // Any node that is not an element.
    public class XmlNode : IXmlNode
    {
        internal readonly System.Xml.XmlNode Node;

        internal XmlNode(System.Xml.XmlNode node)
        {
            Node = node;
        }

        internal static IXmlNode Wrap(System.Xml.XmlNode node)
        {
            return node == null ? null : node is System.Xml.XmlElement ? new XmlElement((System.Xml.XmlElement)node) : new XmlNode(node);
        }

        private static System.Xml.XmlNode Unwrap(IXmlNode node) => ((XmlNode)node)?.Node;

        public IXmlNode FirstChild => Wrap(Node.FirstChild);

        public IXmlNode ParentNode => Wrap(Node.ParentNode);

        public IXmlNode AppendChild(IXmlNode newChild) => Wrap(Node.AppendChild(Unwrap(newChild)));

        public IXmlNode InsertBefore(IXmlNode newChild, IXmlNode referenceChild) => Wrap(Node.InsertBefore(Unwrap(newChild), Unwrap(referenceChild)));

        public IXmlNode RemoveChild(IXmlNode child) => Wrap(Node.RemoveChild(Unwrap(child)));
    }

    public sealed class XmlElement : XmlNode
    {
        private readonly System.Xml.XmlElement _element;

        internal XmlElement(System.Xml.XmlElement element) : base(element)
        {
            _element = element;
        }

        public string InnerText
        {
            get { return _element.InnerText; }
            set { _element.InnerText = value; }
        }

        public void SetAttribute(string name, string value) => _element.SetAttribute(name, value);

        public void RemoveAttribute(string name) => _element.RemoveAttribute(name);
    }

    /// <summary>
    /// Unlike WinRT's XmlDocument, which is itself an IXmlNode, this one is not, so it cannot be
    /// handed to AppendChild or InsertBefore, and nodes in a loaded tree are reached only through
    /// SelectSingleNode.
    /// </summary>
    public sealed class XmlDocument
    {
        private readonly System.Xml.XmlDocument _document = new System.Xml.XmlDocument();

        public void LoadXml(string xml) => _document.LoadXml(xml);

        public XmlElement CreateElement(string tagName) => new XmlElement(_document.CreateElement(tagName));

        public IXmlNode SelectSingleNode(string xpath) => XmlNode.Wrap(_document.SelectSingleNode(xpath));
    }
}
