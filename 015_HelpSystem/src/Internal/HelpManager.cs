// ---------------------------------------------------------------------------------------------
#region // Using directives
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml.XPath;
using PtxUtils;
using Paratext.SubsystemInterfaces;
#endregion

namespace HelpSystem.Internal
{
	/// <summary>
	/// Front-end subclass for HelpManager
	/// </summary>
	class HelpManager : HelpManagerBase
	{
		/// <summary>
		/// Path of the XML help data file that LoadData reads; it is stored before LoadData runs so
		/// the load can use it.
		/// </summary>
		private readonly string helpFilePath;

		public HelpManager(string application, string helpFilePath) : base(application)
		{
			this.helpFilePath = helpFilePath;
			// DataSet has only a getter, so it is set once here from the virtual LoadData; an
			// override runs before any derived constructor body has run.
			DataSet = LoadData();
		}

		public override List<HelpDataItem> DataSet { get; }

		protected virtual List<HelpDataItem> LoadData()
		{
			// Copy failures are ignored, so a problem copying the embedded HTML and image
			// resources into folders under DataPath never stops the help data from loading.
			ErrorUtils.IgnoreErrors("Copying help image files is not critical", () =>
			{
				ResourceFileCopier.CopyResourcesToFiles(Assembly.GetExecutingAssembly(), "HelpSystem.Html.",
					Path.Combine(DataPath, "HelpSystemHtml"));
				ResourceFileCopier.CopyResourcesToFiles(Assembly.GetExecutingAssembly(), "HelpSystem.Images.",
					Path.Combine(DataPath, "HelpSystemImages"));
			});

			try
			{
				// A null result from reading the file becomes an empty list, so DataSet is never
				// null.
				return Memento.GetXml<List<HelpDataItem>>(helpFilePath) ?? new List<HelpDataItem>();
			}
			catch (Exception ex)
			{
				// Any read or parse failure is rethrown with the file path added to the message.
				throw new ConfigurationErrorsException("Error reading help file: " + helpFilePath, ex);
			}
		}
	}
}
