using System;
using System.Collections.Generic;
using System.Linq;

namespace Paratext.PluginInterfaces
{
	/// <summary>A project note (a thread of comments at a Scripture selection)</summary>
	public interface IProjectNote
	{
		IScriptureTextSelection Anchor { get; }
		IReadOnlyList<IComment> Comments { get; }
		bool IsRead { get; }
		bool IsResolved { get; }
		IUserInfo AssignedUser { get; }
		IUserInfo ReplyToUser { get; }
		IComment AddNewComment(IWriteLock writeLock, IEnumerable<CommentParagraph> contentParagraphs,
			ILanguage language = null, IUserInfo assignedUser = null);
		void Resolve(IWriteLock writeLock);
	}

	/// <summary>A comment of a note</summary>
	public interface IComment : IComparable<IComment>
	{
		IReadOnlyList<CommentParagraph> Contents { get; }
		IUserInfo Author { get; }
		DateTimeOffset Created { get; }
		ILanguage Language { get; }
		IUserInfo AssignedUser { get; }
	}

	/// <summary>A paragraph of a comment: formatted spans of text</summary>
	public sealed class CommentParagraph
	{
		public CommentParagraph(IEnumerable<FormattedString> spans)
		{
			Spans = spans.ToArray();
		}

		public IReadOnlyList<FormattedString> Spans { get; }
	}

	/// <summary>Text in a language and style</summary>
	public sealed class FormattedString
	{
		public FormattedString(string text, ILanguage language = null, TextStyle style = TextStyle.Normal)
		{
			Text = text;
			Language = language;
			Style = style;
		}

		public string Text { get; }
		public ILanguage Language { get; }
		public TextStyle Style { get; }
	}

	[Flags]
	public enum TextStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2
	}
}
