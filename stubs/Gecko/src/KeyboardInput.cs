// Stand-in for the Gecko HTML engine: what the engine does with the keyboard. A key reaching the browser control is
// raised as the DOM key events (keydown, keypress, keyup) on the focused element; unless a handler prevented it, the
// key press then does its default action in an editable place: the character goes in at the selection, Backspace and
// Delete remove the selection or the character before or after the caret (at a block's start or end, join the block to
// the one before or after), Enter breaks the line. A text box whose value the key changed then raises its "input" event.
using System.Linq;
using System.Windows.Forms;
using Gecko.DOM;

namespace Gecko
{
	public partial class GeckoWebBrowser
	{
		private bool m_keyDownPrevented;
		private bool m_keyPressFromKeyDown;

		/// <summary>Every key but Tab goes to the page, as to the engine's own window.</summary>
		protected override bool IsInputKey(Keys keyData) => (keyData & Keys.KeyCode) != Keys.Tab || base.IsInputKey(keyData);

		protected override bool IsInputChar(char charCode) => true;

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			m_keyPressFromKeyDown = false;
			if (e.Handled || m_document == null)
				return;
			m_keyDownPrevented = RaiseKeyEvent("keydown", (uint)e.KeyCode, 0, e.Modifiers, false);
			// The editing keys give no character, and a key with Ctrl or Alt (not both, as AltGr) gives its own character:
			// their key press comes with the key down
			Keys key = e.KeyCode;
			bool editingKey = key == Keys.Back || key == Keys.Return || key == Keys.Escape || (key >= Keys.PageUp && key <= Keys.Delete) ||
				(key >= Keys.F1 && key <= Keys.F24);
			bool commandKey = e.Control != e.Alt && ((key >= Keys.A && key <= Keys.Z) || (key >= Keys.D0 && key <= Keys.D9) || key == Keys.Space);
			if (editingKey || commandKey)
			{
				m_keyPressFromKeyDown = true;
				int keyChar = key >= Keys.A && key <= Keys.Z && !e.Shift ? char.ToLowerInvariant((char)key) : commandKey ? (int)key : 0;
				RaiseKeyEvent("keypress", commandKey ? 0 : (uint)key, keyChar, e.Modifiers, m_keyDownPrevented);
			}
			e.Handled = true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled || m_document == null || m_keyPressFromKeyDown || e.KeyChar < ' ' || e.KeyChar == '\x7f')
				return;
			RaiseKeyEvent("keypress", 0, e.KeyChar, ModifierKeys, m_keyDownPrevented);
			e.Handled = true;
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (e.Handled || m_document == null)
				return;
			RaiseKeyEvent("keyup", (uint)e.KeyCode, 0, e.Modifiers, false);
			e.Handled = true;
		}

		/// <summary>
		/// Raises the key event on the focused element (else the body); a key press no handler dealt with or prevented
		/// does its default action. A key press after a prevented key down comes already prevented.
		/// </summary>
		/// <returns>true when a handler dealt with the event or prevented it</returns>
		private bool RaiseKeyEvent(string type, uint keyCode, int keyChar, Keys modifiers, bool prevented)
		{
			GeckoHtmlElement target = m_document.ActiveElement ?? m_document.Body;
			var args = new DomKeyEventArgs(target, type, keyCode, keyChar)
			{
				CtrlKey = (modifiers & Keys.Control) != 0,
				AltKey = (modifiers & Keys.Alt) != 0,
				ShiftKey = (modifiers & Keys.Shift) != 0
			};
			if (prevented)
				args.PreventDefault();
			RaiseDomEvent(type, target, args);
			prevented = args.DefaultPrevented || args.Handled;
			if (type == "keypress" && !prevented && (args.CtrlKey == args.AltKey || keyChar == 0))
			{
				if (target is GeckoTextControlElement box)
				{
					string before = box.Value;
					if (!(box is GeckoInputElement input) || input.Type == "text" || input.Type == "search")
						EditValue(box, keyCode, keyChar);
					if (box.Value != before)
						m_document.DispatchEvent("input", box);
				}
				else
					EditAtSelection(keyCode, keyChar);
			}
			return prevented;
		}

		/// <summary>The default action of a key press in a text box or text area that can be changed.</summary>
		private static void EditValue(GeckoTextControlElement box, uint keyCode, int keyChar)
		{
			if (box.ReadOnly)
				return;
			string value = box.Value;
			int start = (int)System.Math.Min(System.Math.Min(box.SelectionStart, box.SelectionEnd), (uint)value.Length);
			int end = (int)System.Math.Min(System.Math.Max(box.SelectionStart, box.SelectionEnd), (uint)value.Length);
			string insert = "";
			if (keyChar != 0)
				insert = KeyText(keyChar);
			else if (keyCode == (uint)Keys.Return && box is GeckoTextAreaElement)
				insert = "\n";
			else if (keyCode == (uint)Keys.Back && start == end && start > 0)
				start--;
			else if (keyCode == (uint)Keys.Delete && start == end && end < value.Length)
				end++;
			else if (keyCode != (uint)Keys.Back && keyCode != (uint)Keys.Delete)
				return;
			box.Value = value.Substring(0, start) + insert + value.Substring(end);
			box.SelectionStart = box.SelectionEnd = (uint)(start + insert.Length);
		}

		/// <summary>The default action of a key press at the window's selection, where it lies in editable content.</summary>
		private void EditAtSelection(uint keyCode, int keyChar)
		{
			GeckoSelection selection = Window.Selection;
			bool delete = keyCode == (uint)Keys.Back || keyCode == (uint)Keys.Delete;
			if (selection.RangeCount == 0 || !IsEditable(selection.FocusNode) || !IsEditable(selection.AnchorNode) ||
				(keyChar == 0 && !delete && keyCode != (uint)Keys.Return))
				return;
			GeckoRange range = selection.GetRangeAt(0).CloneRange();
			if (!range.Collapsed)
				range.DeleteContents();
			else if (delete)
			{
				DeleteCharacter(selection, range.StartContainer, range.StartOffset, keyCode == (uint)Keys.Delete);
				return;
			}
			if (delete)
			{
				selection.Collapse(range.StartContainer, range.StartOffset);
				return;
			}
			GeckoNode node = range.StartContainer;
			int offset = range.StartOffset;
			if (keyCode == (uint)Keys.Return)
			{
				var lineBreak = m_document.CreateElement("br");
				range.InsertNode(lineBreak);
				selection.Collapse(lineBreak.m_parent, lineBreak.IndexInParent + 1);
			}
			else if (node.NodeType == NodeType.Text)
			{
				string text = KeyText(keyChar);
				node.ReplaceData(offset, 0, text);
				selection.Collapse(node, offset + text.Length);
			}
			else
			{
				var text = m_document.CreateTextNode(KeyText(keyChar));
				node.InsertBefore(text, offset < node.m_children.Count ? node.m_children[offset] : null);
				selection.Collapse(text, text.m_data.Length);
			}
		}

		/// <summary>
		/// Removes the editable character before (or after) the caret, in its text or the text before (after) it; where that
		/// text lies in another block, the two blocks are joined instead.
		/// </summary>
		private void DeleteCharacter(GeckoSelection selection, GeckoNode node, int offset, bool forward)
		{
			GeckoNode host = node;
			while (host.m_parent != null && host.m_parent != m_document && IsEditable(host.m_parent))
				host = host.m_parent;
			GeckoNode text;
			if (node.NodeType == NodeType.Text && (forward ? offset < node.m_data.Length : offset > 0))
				text = node;
			else
			{
				var texts = TreeOrder.Descendants(host).Where(n => n.NodeType == NodeType.Text && n.m_data.Length > 0 && n != node);
				text = forward ? texts.FirstOrDefault(n => TreeOrder.ComparePoints(n, 0, node, offset) >= 0)
					: texts.LastOrDefault(n => TreeOrder.ComparePoints(n, n.m_data.Length, node, offset) <= 0);
				if (text == null || !IsEditable(text))
					return;
				GeckoNode block = BlockOf(node), textBlock = BlockOf(text);
				if (block != textBlock)
				{
					JoinBlocks(selection, forward ? block : textBlock, forward ? textBlock : block);
					return;
				}
				offset = forward ? 0 : text.m_data.Length;
			}
			int at = forward ? offset : offset - 1;
			int count = forward ? (char.IsHighSurrogate(text.m_data[at]) && at + 1 < text.m_data.Length ? 2 : 1)
				: (char.IsLowSurrogate(text.m_data[at]) && at > 0 ? 2 : 1);
			if (!forward)
				at -= count - 1;
			text.ReplaceData(at, count, "");
			selection.Collapse(text, at);
		}

		/// <summary>The nearest element around the node that is laid out as a block.</summary>
		private static GeckoHtmlElement BlockOf(GeckoNode node)
		{
			var element = node as GeckoHtmlElement ?? node.ParentElement;
			while (element.Parent != null && element.ComputedStyle.GetPropertyValue("display") == "inline")
				element = element.Parent;
			return element;
		}

		/// <summary>
		/// Joins the later block to the earlier one, the boundary between them going and no character: the later block's
		/// nodes (those after the earlier block, where it holds it) go where the earlier block ends (before the later
		/// block, where the earlier holds it), its comments dropped, and the emptied block goes. The caret is put at the join.
		/// </summary>
		private static void JoinBlocks(GeckoSelection selection, GeckoNode earlier, GeckoNode later)
		{
			if (!IsEditable(earlier) || !IsEditable(later))
				return;
			GeckoNode before = later;
			while (before != null && before.m_parent != earlier)
				before = before.m_parent;
			int join = before == null ? earlier.m_children.Count : before.IndexInParent;
			foreach (GeckoNode moved in later.m_children.Skip(later.m_children.FindIndex(n => n.IsInclusiveAncestorOf(earlier)) + 1).ToList())
			{
				if (moved.NodeType == NodeType.Text || moved.NodeType == NodeType.Element)
					earlier.InsertBefore(moved, before);
				else
					later.RemoveChild(moved);
			}
			if (later.m_children.Count == 0)
				later.m_parent.RemoveChild(later);
			selection.Collapse(earlier, join);
		}

		/// <summary>The text of a key's character (a character beyond the first plane comes whole, or in its two halves).</summary>
		private static string KeyText(int keyChar) => keyChar > 0xFFFF ? char.ConvertFromUtf32(keyChar) : ((char)keyChar).ToString();

		/// <summary>Whether the node lies in content made editable: its nearest element that says so says "true".</summary>
		private static bool IsEditable(GeckoNode node)
		{
			for (var element = node as GeckoHtmlElement ?? node?.ParentElement; element != null; element = element.Parent)
			{
				string editable = element.ContentEditable;
				if (editable != "inherit")
					return editable == "true";
			}
			return node?.OwnerDocument?.DesignMode == "on";
		}
	}
}
