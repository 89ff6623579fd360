/*
 * Adapts a project comment to the plugin comment interface by turning its XML contents into
 * paragraphs of styled text spans. GetContentParas splits the top-level child nodes into
 * paragraphs at each "p" element. HandleContentNode walks each node recursively, passing language
 * and style down to the text nodes. Language ids are resolved by GetLanguage, which checks the
 * project's note languages before loading a language by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.PluginInterfaces;
using PtxUtils;
using Style = Paratext.PluginInterfaces.TextStyle;

namespace Paratext.Base.Plugins
{
	/// <summary>
	/// This class wraps a Comment to provide formatting information as needed by the Plugins interface.
	/// </summary>
	internal class CommentWrapper : IComment
	{
		private readonly Comment comment;
		private readonly ScrText scrText;

		public CommentWrapper(Comment comment, ScrText scrText)
		{
			this.comment = comment;
			this.scrText = scrText;

			// The XML is parsed once, on first access to Contents, and the list is reused after
			// that.
			cachedParagraphs = new LazyInitHelper<IReadOnlyList<CommentParagraph>>(() =>
				GetContentParas(comment.Contents).ToList());
		}

		private readonly LazyInitHelper<IReadOnlyList<CommentParagraph>> cachedParagraphs;
		public IReadOnlyList<CommentParagraph> Contents => cachedParagraphs.Value;
		public IUserInfo Author => new UserInfo(comment.User);
		public DateTimeOffset Created => comment.DateTime;
		public ILanguage Language => GetLanguage(comment.Language);
		public IUserInfo AssignedUser => new UserInfo(comment.AssignedUser);

		public int CompareTo(IComment other)
		{
			return other is CommentWrapper wrapper
				? comment.CompareTo(wrapper.comment)
				: throw new ParatextPluginException(new ArgumentException(
					"Unexpected type of comment " + other.GetType()));
		}

		private IEnumerable<CommentParagraph> GetContentParas(XmlNode contentNode)
		{
			if (contentNode == null)
				yield break;

			var spans = new List<FormattedString>();
			var isInsideParagraph = false;
			// Nodes before the first "p" fall into the first paragraph. For example,
			// <p>a</p><p>b</p> yields [a] when the second "p" is reached, and yields [b] at the
			// end.
			for (int i = 0; i < contentNode.ChildNodes.Count; i++)
			{
				var childNode = contentNode.ChildNodes[i];
				if (childNode.Name == "p")
				{
					if (isInsideParagraph)
					{
						// we found a new 'p' tag but we are still parsing the previous one
						yield return new CommentParagraph(spans);
						spans.Clear();
					}
					isInsideParagraph = true;
				}

				HandleContentNode(spans, childNode);
			}

			// A final paragraph is always yielded, so content with no child nodes still gives one
			// paragraph with no spans.
			yield return new CommentParagraph(spans);
		}

		private void HandleContentNode(List<FormattedString> spans, XmlNode node,
			ILanguage language = null, Style style = Style.Normal)
		{
			switch (node)
			{
				case XmlWhitespace _:
					return;
				case XmlText text:
					spans.Add(new FormattedString(node.Value, language, style));
					return;
				// Stylesheet commands.
				case XmlNode subnode:
					switch (subnode.Name)
					{
						case "p":
							// break is already accounted for in enumerating the paragraphs.
							break;
						case "bold":
							// Flags are combined with OR, so bold nested in italic gives
							// Bold|Italic. The style is passed by value, so it affects only this
							// node's descendants.
							style |= Style.Bold;
							break;
						case "italic":
							style |= Style.Italic;
							break;
						case "language":
							var nameAttribute = subnode.Attributes
								?.Cast<XmlAttribute>()
								.FirstOrDefault(a => a.Name == "name");
							// A language element without a name attribute uses the project's own
							// language id.
							var languageId = nameAttribute?.Value ?? scrText.Language.Id;
							language = GetLanguage(languageId);
							break;
					}
					break;
			}

			foreach (XmlNode child in node.ChildNodes)
				HandleContentNode(spans, child, language, style);
		}

		/// <summary>
		/// Get the language for the provided Id.  First check existing project languages,
		/// and then load the project.
		/// </summary>
		private ILanguage GetLanguage(string id)
		{
			// A null or empty id falls back to the project language.
			if (string.IsNullOrEmpty(id))
				return new LanguageWrapper(scrText.Language);

			var lang = NoteLanguages.Get(scrText).AllLanguages.FirstOrDefault(l => l.Id == id);
			return lang != null
				? new LanguageWrapper(lang)
				: new LanguageWrapper(ScrTextCollection.GetLanguage(id, true, false));
		}
	}
}
