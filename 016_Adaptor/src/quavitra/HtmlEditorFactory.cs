namespace quavitra
{
	public static class HtmlEditorFactory
	{
		/// <summary>
		/// Both overloads build their editor through the Firefox creator. This one passes no editor
		/// to inherit properties from.
		/// </summary>
		internal static Adaptor.IHtmlEditorAdaptor Create(Adaptor.IManuallyInvokedEventForwarder adaptorBackReference,
			HtmlEditorAdaptorOptions htmlEditorOptions)
		{
			return FirefoxHtmlControlCreator.Create(adaptorBackReference, htmlEditorOptions, null);
		}

		internal static Adaptor.IHtmlEditorAdaptor Create(Adaptor.IManuallyInvokedEventForwarder adaptorBackReference,
			HtmlEditorAdaptorOptions htmlEditorOptions,
			Adaptor.IHtmlEditorAdaptor inheritProps)
		{
			return FirefoxHtmlControlCreator.Create(adaptorBackReference, htmlEditorOptions, inheritProps);
		}
	}
}
