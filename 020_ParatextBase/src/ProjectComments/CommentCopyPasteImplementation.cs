/*
 * Adjusts the default copy-paste for comments: HTML from the base class is passed through
 * PasteUtils.ProcessHtml, and Pasted fires after each paste that succeeds.
 */
namespace Paratext.Base.ProjectComments
{
	public class CommentCopyPasteImplementation : global::Adaptor.DefaultCopyPasteImplementation
	{
		protected override string GetHtml(string insertingText, string contentLangId)
		{
			var html = base.GetHtml(insertingText, contentLangId);
			return Paratext.Data.ProjectComments.PasteUtils.ProcessHtml(html, contentLangId);
		}

		public override bool Paste()
		{
			var result = base.Paste();
			if (result)
				Pasted(this, System.EventArgs.Empty);
			return result;
		}

		/// <summary>
		/// Starts with an empty delegate, so Paste can raise it without a null check.
		/// </summary>
		public event System.EventHandler Pasted = delegate {};
	}
}
