/*
 * Single-pane USFM editor control for the diff viewer. Pasting is allowed only when the owner can
 * edit, and copied HTML loses its diff markup: the nested copy-paste implementation drops the
 * diffadd and diffremove wrapper spans but keeps their content.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Paratext.Base.UsfmDiff
{
	public class ScrDiffUsfmSinglePaneControl : ScriptureEditor.UsfmSinglePaneControl
	{
		public ScrDiffUsfmSinglePaneControl() : base(null)
		{
		}

		public override bool CheckFocusOnPane
		{
			get { return true; }
		}

		protected override Adaptor.FirefoxHtmlEditorOptions FirefoxOptions
		{
			get { return new Adaptor.FirefoxHtmlEditorOptions { CopyPasteImplementation = new ScrDiffCopyPasteImplementation(this) }; }
		}

		public class ScrDiffCopyPasteImplementation : Adaptor.DefaultCopyPasteImplementation
		{
			private readonly ScrDiffUsfmSinglePaneControl owner;

			public ScrDiffCopyPasteImplementation(ScrDiffUsfmSinglePaneControl owner)
			{
				this.owner = owner;
			}
			public override bool Paste()
			{
				// When the owner cannot edit, base.Paste is never called.
				return owner.UserCanEdit && base.Paste();
			}

			protected override string GetHtml(string insertingText, string contentLangId)
			{
				var html = base.GetHtml(insertingText, contentLangId);
				var htmlWithoutChanges = new StringBuilder();
				var handlingDiffSpan = false;
				var subspanCount = 0;
				// The capturing group makes each tag a separate piece, and empty pieces between
				// adjacent tags are skipped. Example: a<span class="diffadd">b<span
				// class="x">c</span></span>d becomes ab<span class="x">c</span>d, because the
				// inner span is counted and only the wrapper's own closing tag is dropped.
				foreach (var snip in Regex.Split(html, "(<.*?>)"))
				{
					if (snip.Length == 0)
						continue;
					if (snip == "<span class=\"diffadd\">" || snip == "<span class=\"diffremove\">")
					{
						handlingDiffSpan = true;

					}
					else
					{
						if (handlingDiffSpan)
						{
							if (snip.StartsWith("<span", StringComparison.Ordinal))
								subspanCount++;
							else if (snip == "</span>")
							{
								if (subspanCount == 0)
								{
									handlingDiffSpan = false;
									continue;
								}
								subspanCount--;
							}
						}
						htmlWithoutChanges.Append(snip);
					}
				}
				return htmlWithoutChanges.ToString();
			}
		}
	}
}
