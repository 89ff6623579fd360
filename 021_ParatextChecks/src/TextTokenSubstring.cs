/*
 * Marks a span of a token's text by offset and length, with an optional inventory-text override
 * and an attached message.
 */
using Paratext.Data;

namespace Paratext.Checks
{
	public class TextTokenSubstring
	{
		public readonly ITextToken Token;
		public readonly int Offset;
		public readonly int Length;

		private string inventoryString;
		private InventoryMessage message;

		public TextTokenSubstring(ITextToken token, int offset, int length)
		{
			Token = token;
			Offset = offset;
			Length = length;
		}

		public string InventoryText
		{
			// Falls back to the marked text when no override is set, so setting null restores that
			// fallback.
			get { return inventoryString ?? Text; }
			set { inventoryString = value; }
		}

		public string Text
		{
			get { return Token.Text.Substring(Offset, Length); }
		}

		public string PostText
		{
			get { return Token.Text.Substring(Offset + Length); }
		}

		public InventoryMessage Message
		{
			get { return message; }
			set { message = value; }
		}

		public override string ToString()
		{
			string before = Token.Text.Substring(0, Offset);
			string identified = Text;
			string after = PostText;
			// A non-empty span is wrapped in double backslashes, and a null Message leaves a
			// trailing space.
			if (identified.Length > 0)
				return before + @"\\" + identified + @"\\" + after + " " + Message?.Text;
			return before + identified + after + " " + Message?.Text;
		}
	}
}
