/*
 * Resolves URIs met while loading view XSLT and XML. URIs with the "view" scheme are served from
 * the owning view source, and on Android and iOS every URI is served that way. All other URIs go
 * to a standard XmlUrlResolver, and any failure there becomes an empty document.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using PtxUtils;

namespace Paratext.InternalShared.ScriptureEditor
{
    public class ScriptureViewXmlResolver : XmlResolver
    {
        private readonly ViewSourceBase scriptureViewSource;
        private readonly XmlUrlResolver xmlUrlResolver;

        public ScriptureViewXmlResolver(ViewSourceBase scriptureViewSource)
        {
            this.scriptureViewSource = scriptureViewSource;
            xmlUrlResolver = new XmlUrlResolver();
        }

        public override ICredentials Credentials
        {
            set { }
        }

        /// <summary>
        /// On Android and iOS the scheme and requested type are ignored and the local path is
        /// looked up directly in the view source.
        /// </summary>
        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
			// Android/iOS always get a stream here
			if (Platform.IsAndroid || Platform.IsIos)
				return scriptureViewSource.GetFileStream(absoluteUri.LocalPath);

            if (scriptureViewSource != null && absoluteUri.Scheme == "view")
            {
                // Callers asking for a Stream get the raw file; otherwise the text is wrapped in
                // an XmlReader whose base URI is the view URI, so relative references inside it
                // are resolved against that URI.
                if (ofObjectToReturn != null && ofObjectToReturn.Name == "Stream")
                    return scriptureViewSource.GetFileStream(absoluteUri.LocalPath);

                string str = scriptureViewSource.LoadFile(absoluteUri.LocalPath);
                return str == null ? null : XmlReader.Create(new StringReader(str), null, absoluteUri.AbsoluteUri);
            }
            try
            {
                return xmlUrlResolver.GetEntity(absoluteUri, role, ofObjectToReturn);
            }
            catch (Exception)
            {
                // Any failure from the URL resolver yields a reader over a single empty element
                // instead of an exception, so a missing include does not stop loading.
                return XmlReader.Create(new StringReader("<empty />"));
            }
        }
    }
}
