/*
 * Describes a found span inside a text token by offset and length, and pairs it with an
 * InventoryMessage holding text and a message id; the inventory key defaults to the span's own
 * text.
 */
using Paratext.Data.Checking;
using PtxUtils;

namespace Paratext.Checking
{
	public class TextTokenSubstring
	{
		public readonly Data.ITextToken Token;
		public readonly int Offset;
		public readonly int Length;
		private string inventoryString;
		private InventoryMessage message;

		public TextTokenSubstring(Data.ITextToken token, int offset, int length)
		{
			Token = token;
			Offset = offset;
			Length = length;
		}

		/// <summary>
		/// A null override falls back to Text, so setting null restores the span text as the key.
		/// </summary>
		public string InventoryText { get => inventoryString ?? Text; set => inventoryString = value; }
		/// <summary>
		/// Offset plus Length must lie within Token.Text, or Substring throws.
		/// </summary>
		public string Text { get => Token.Text.Substring(Offset, Length); }
		public string PostText { get => Token.Text.Substring(Offset + Length); }
		public InventoryMessage Message { get => message; set => message = value; }

	    // For debugging purposes.
		public override string ToString()
		{
			string preText = Token.Text.Substring(0, Offset);
			string theText = Text;
			string postText = PostText;
			if (theText.Length > 0)
			{
				return preText + "\\\\" + theText + "\\\\" + postText + " " + Message.Text;
			}
			else
			{
				return preText + theText + postText + " " + Message.Text;
			}
		}
	}

    public sealed class InventoryMessage
    {
        public readonly string Text;
        public readonly Enum<MessageId> Id;

		public InventoryMessage(string text, Enum<MessageId> id)
        {
			this.Text = text;
			this.Id = id;
		}
    }
}
