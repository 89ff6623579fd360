/*
 * Wraps a string for a list, showing Text through ToString, which copies it into a cached field on
 * the first call.
 */
namespace Paratext.XmlResource
{
    internal class RtlDisplayableListItem
    {
        private string _rtlModifiedText;

        public string Text { get; private set; }

        public RtlDisplayableListItem(string text)
        {
            Text = text;
        }

        public override string ToString()
        {
            if (_rtlModifiedText == null)
                _rtlModifiedText = Text;
            return _rtlModifiedText;
        }
    }
}
