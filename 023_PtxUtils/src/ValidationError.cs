/*
 * Pairs a validation message with the XML node it concerns and builds a path-like string for that
 * node on first use, then caches it. Equality is defined by hash code, so errors with the same
 * path and message compare equal.
 */
using System.Text;
using System.Xml.XPath;

namespace PtxUtils
{
    public class ValidationError
    {
        public readonly string Message;
        public readonly XPathNavigator Node;

        private string xpath;

        public ValidationError(string message, XPathNavigator node)
        {
            Message = message;
            Node = node;
        }

        public string XPath
        {
            get
            {
                // A path that has already been built is reused; with no node the path stays null
                // and is never built.
                if (xpath != null || Node == null)
                    return xpath;

                // Small hand-written version the closest thing we can get to an xpath,
                // which we will compare across errors.
                var processingNode = Node.Clone();
                var displayXPath = new StringBuilder();
                // Walks from a clone of the node up to the root, so Node itself does not move.
                // Elements are prepended as /name and attributes as /@name, and other node kinds
                // add nothing; for example, attribute id on element b under a yields /a/b/@id.
                do
                {
                    switch (processingNode.NodeType)
                    {
                        case XPathNodeType.Element:
                            displayXPath.Insert(0, @"/" + processingNode.LocalName);
                            break;
                        case XPathNodeType.Attribute:
                            displayXPath.Insert(0, @"/@" + processingNode.LocalName);
                            break;
                    }
                } while (processingNode.MoveToParent());

                xpath = displayXPath.ToString();

                return xpath;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Equal hash codes are treated as equality, where the hash is the XPath hash (or the
            // empty-string hash) XORed with the Message hash.
            return GetHashCode() == obj.GetHashCode();
        }

        public override int GetHashCode()
        {
            return (!string.IsNullOrEmpty(XPath) ? XPath.GetHashCode() : "".GetHashCode()) ^ Message.GetHashCode();
        }

        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(XPath))
                return XPath + @": " + Message;

            return Message ?? @"";
        }
    }
}
