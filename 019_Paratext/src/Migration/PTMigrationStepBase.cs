using System;
using System.Xml.Linq;
using Paratext.Data;

namespace Paratext.Migration
{
	/// <summary>
	/// One step of bringing a project of an older program version up to date (settings, notes, interlinear data, ...).
	/// </summary>
	public abstract class PTMigrationStepBase
	{
		/// <summary>Shown while the step runs</summary>
		protected abstract string LocalizedDescription { get; }

		/// <summary>The program version whose data this step brings the project to</summary>
		public virtual Version RequiredParatextDataVersion => new Version(8, 0);

		protected abstract void Migrate(ScrText scrText);

		/// <summary>Runs the step on the project</summary>
		public void Run(ScrText scrText)
		{
			using (PtxUtils.Progress.Progress.Mgr.StartIndefiniteTask(LocalizedDescription))
				Migrate(scrText);
		}

		/// <summary>The XML file of the project (path relative to the project folder)</summary>
		protected static XDocument LoadDocument(ScrText scrText, string fileName)
		{
			return XDocument.Parse(scrText.FileManager.ReadAllText(fileName));
		}

		/// <summary>The XML file of the project, or null when it is missing or can't be read</summary>
		protected static XDocument TryLoadDocument(ScrText scrText, string fileName)
		{
			try
			{
				return scrText.FileManager.Exists(fileName) ? LoadDocument(scrText, fileName) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
