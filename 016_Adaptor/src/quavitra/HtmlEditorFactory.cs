/*
 * Both overloads hand creation of the editor adaptor to FirefoxHtmlControlCreator, passing the
 * back-reference and options through unchanged.
 */
namespace quavitra
{
	public static class HtmlEditorFactory
	{
		internal static Adaptor.IHtmlEditorAdaptor Create(Adaptor.IManuallyInvokedEventForwarder adaptorBackReference,
			HtmlEditorAdaptorOptions options)
		{
			// Passes null as the previous editor, because this overload takes none.
			return FirefoxHtmlControlCreator.Create(adaptorBackReference, options, null);
		}

		internal static Adaptor.IHtmlEditorAdaptor Create(Adaptor.IManuallyInvokedEventForwarder adaptorBackReference,
			HtmlEditorAdaptorOptions options,
			Adaptor.IHtmlEditorAdaptor oldEditor)
		{
			return FirefoxHtmlControlCreator.Create(adaptorBackReference, options, oldEditor);
		}
	}
}
