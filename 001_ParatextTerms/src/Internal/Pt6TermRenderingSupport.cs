/*
 * Imports a project's Paratext 6 term renderings file one time and merges it into the project's
 * current renderings. ImportPt6RenderingsIfNeeded drives the whole flow: it reads the .kb2 text,
 * converts it with an embedded XSLT into a TermRenderingsList, and compares the result with the
 * existing renderings. From that comparison it picks a merge option, asking the user when some
 * renderings overlap. The project's P6TermsImported flag is set and saved before any merge, and
 * that flag is what stops later calls from importing again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Terms;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Terms.Internal
{
	/// -------------------------------------------------------------------------------------------
	/// <summary>
	/// Class to handle upgrading from Paratext 6 project renderings, to Paratext 7
	/// renderings.
	/// </summary>
	/// -------------------------------------------------------------------------------------------
	internal static class Pt6TermRenderingSupport
	{
		#region Nested enums
		/// <summary>Options used when migrating terms</summary>
		enum MergeOption
		{
			/// <summary>
			/// Merges every converted rendering, and AddPt6TermRenderings is called with
			/// replaceExisting true.
			/// </summary>
			AddAll,
			/// <summary>
			/// Merges with replaceExisting false.
			/// </summary>
			AddNew,
			/// <summary>
			/// Skips the merge entirely, though the project is still marked as imported.
			/// </summary>
			AddNone
		}

		/// <summary>Processing status after the migration</summary>
		enum Status
		{
			/// <summary>
			/// No converted rendering is already in the project; an empty converted list also lands
			/// here.
			/// </summary>
			AllNewTerms,
			/// <summary>
			/// The converted list has some renderings the project already holds and some it does
			/// not.
			/// </summary>
			SomeNewTerms,
			/// <summary>
			/// Every converted rendering is already in the project.
			/// </summary>
			NoNewTerms,
		}
		#endregion

		#region Public methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Imports project renderings from Paratext 6, if the project needs them.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static void ImportPt6RenderingsIfNeeded(string scrTextName)
		{
			var errMsg = Localizer.Str("Pt6TermRenderingSupport_1",
				"Unable to import biblical term renderings from Paratext 6 term renderings file:");
			var scrText = ScrTextCollection.Get(scrTextName, false, false);

			// Returns early, without a progress task, when the project is already marked imported
			// or has no .kb2 file.
			if (scrText.Settings.P6TermsImported || !File.Exists(GetPT6RenderingsFile(scrTextName)))
				return;

			using (var progress = Progress.Mgr.StartTask(0, 4,
				Localizer.Str("Pt6TermRenderingSupport_2", "Importing Renderings from Paratext 6...")))
			{
				string filename;
				var ptxRenderings = GetPt6TermRenderingsStr(scrText, out filename);

				// An empty string can mean the file vanished after the check above or is empty.
				// Either way the flag stays unset, so a later call tries the import again.
				if (string.IsNullOrEmpty(ptxRenderings))
				{
					Alert.Show(errMsg + Environment.NewLine + filename, Localizer.Str("Pt6TermRenderingSupport_3", "Paratext"));
					return;
				}
				progress.Incr(1);

				TermRenderingsList renderings;
				// Returns false only when parsing or transforming the Paratext 6 text throws. As
				// with a failed read, the flag is left unset.
				var success = MigratePt6Renderings(scrText, ptxRenderings, out renderings);

				if (!success)
				{
					Alert.Show(errMsg + Environment.NewLine + filename, Localizer.Str("Pt6TermRenderingSupport_4", "Paratext"));
					return;
				}

				progress.Incr(1);

				TermRenderingsList existingRenderings;
				var status = CheckParatext6Renderings(scrText, renderings, out existingRenderings);

				// Stays AddNone when the user answers No in the NoNewTerms case or Cancel in the
				// SomeNewTerms case.
				var op = MergeOption.AddNone;
				AlertResult result;
				switch (status)
				{
					case Pt6TermRenderingSupport.Status.AllNewTerms:
						op = MergeOption.AddAll;
						break;
					case Pt6TermRenderingSupport.Status.NoNewTerms:
						result = GetUserOption(Localizer.Str("Pt6TermRenderingSupport_5",
							"All biblical term renderings in the Paratext 6 file already exist in the project." + Environment.NewLine +
							"Replace these renderings in the project?"), AlertButtons.YesNo);
						if (result == AlertResult.Positive)
							op = MergeOption.AddAll;
						break;
					// Yes replaces existing renderings (AddAll), No adds only new ones (AddNew),
					// and Cancel merges nothing.
					case Pt6TermRenderingSupport.Status.SomeNewTerms:
						result = GetUserOption(Localizer.Str("Pt6TermRenderingSupport_6",
							"Some term renderings already exist. Replace all existing renderings from Paratext 6 file?"),
							AlertButtons.YesNoCancel);
						if (result != AlertResult.Cancel)
							op = (result == AlertResult.Positive ? MergeOption.AddAll : MergeOption.AddNew);
						break;
				}

				// Marked and saved whatever option was chosen, so a declined or cancelled import
				// is not offered again.
				scrText.Settings.P6TermsImported = true;
				scrText.Save();
				progress.Incr(1);

				if (op != MergeOption.AddNone)
					AddPt6TermRenderings(scrText, renderings, (op == MergeOption.AddAll));
			}
		}
		#endregion

		#region Private methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the path and file name of the Paratext 6 renderings file for the given project
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private static string GetPT6RenderingsFile(string scrTextName)
		{
			// For example, a project named "ABC" maps to ABC.kb2 inside the settings directory.
			return Path.Combine(ScrTextCollection.SettingsDirectory, scrTextName + ".kb2");
		}

		/// --------------------------------------------------------------------------------------
		/// <summary>
		/// Reads the Paratext 6 format project renderings file.
		/// </summary>
		/// --------------------------------------------------------------------------------------
		private static string GetPt6TermRenderingsStr(ScrText scrText, out string pt6RenderingsFileName)
		{
			// Set before the existence check, so the caller can show the path in its error alert
			// even when nothing was read.
			pt6RenderingsFileName = GetPT6RenderingsFile(scrText.Name);
			if (!File.Exists(pt6RenderingsFileName))
				return string.Empty;

			using (var sr = File.OpenText(pt6RenderingsFileName))
				return sr.ReadToEnd();
		}

		/// --------------------------------------------------------------------------------------
		/// <summary>
		/// Converts Paratext 6 format project renderings into the new Paratext 7 format.
		/// </summary>
		/// --------------------------------------------------------------------------------------
		private static bool MigratePt6Renderings(ScrText scrText, string pt6Renderings,
			out TermRenderingsList convertedRenderings)
		{
			var xsltTransform = new XslCompiledTransform();
			xsltTransform.Load(XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(
					"Paratext.Terms.Internal.Pt6ToPt7TermRenderings.xslt")));

			var xsltArgumentList = new XsltArgumentList();
			// The versification name goes to the stylesheet as a parameter with an empty
			// namespace.
			xsltArgumentList.AddParam("Versification", "", scrText.Settings.Versification.Name);
			// Stylesheet functions in the urn:extensions namespace are answered by this object.
			xsltArgumentList.AddExtensionObject("urn:extensions", new Pt6XsltExtensions());

			// Left null on the failure path so the out parameter is always assigned.
			convertedRenderings = null;
			var convertedRenderingsSb = new StringBuilder();

			try
			{
				var writerSettings = new XmlWriterSettings { OmitXmlDeclaration = true, NewLineChars = "\r\n" };
				// Output goes to the StringBuilder without an XML declaration. Any exception from
				// parsing the input or running the transform is turned into a false return.
				using (var w = XmlWriter.Create(convertedRenderingsSb, writerSettings))
					xsltTransform.Transform(XmlReader.Create(new StringReader(pt6Renderings)), xsltArgumentList, w, null);
			}
			catch (Exception)
			{
				return false;
			}

			// Deserialization is outside the try, so an exception here goes to the caller instead
			// of becoming false.
			convertedRenderings = TermRenderingsList.Deserialize(
				convertedRenderingsSb.ToString().ConvertToByteArray());

			return true;
		}

		/// --------------------------------------------------------------------------------------
		/// <summary>
		/// Checks Paratext 6 Renderings against the project's existing renderings.
		/// </summary>
		/// --------------------------------------------------------------------------------------
		private static Status CheckParatext6Renderings(ScrText scrText, TermRenderingsList convertedRenderings,
			out TermRenderingsList existingRenderings)
		{
			var renderings = TermRenderings.GetTermRenderings(scrText);
			// Wraps an array copy of the current renderings so Contains checks run against a list.
			existingRenderings = new TermRenderingsList { RenderingsInternal = renderings.Renderings.ToArray() };
			var foundOne = false;
			var foundNone = false;

			// Example: if the first converted rendering is present (foundOne) and the second is
			// not (foundNone), the loop breaks and the method returns SomeNewTerms.
			foreach (var trNew in convertedRenderings.Renderings)
			{
				if (existingRenderings.Contains(trNew))
					foundOne = true;
				else
					foundNone = true;

				// The second we find any conflicts, we can stop checking
				if (foundOne && foundNone)
					break;
			}

			if (foundOne && foundNone)
				return Status.SomeNewTerms;

			if (foundOne)
				return Status.NoNewTerms;

			return Status.AllNewTerms;
		}

		/// --------------------------------------------------------------------------------------
		/// <summary>
		/// Sets the converted Paratext 6 renderings into the Paratext 7 renderings object.
		/// </summary>
		/// --------------------------------------------------------------------------------------
		private static void AddPt6TermRenderings(ScrText scrText, TermRenderingsList convertedRenderings,
			bool replaceExisting)
		{
			var renderings = TermRenderings.GetTermRenderings(scrText);
			// The merged list starts as a copy of the project's renderings. The converted ones are
			// then added with the replaceExisting choice passed through.
			var mergedRenderings = new TermRenderingsList
			{ RenderingsInternal = renderings.Renderings.ToArray() };
			
			mergedRenderings.AddRange(convertedRenderings.Renderings, replaceExisting);

			// The renderings are stored first and then saved, so the merge persists to the
			// project.
			renderings.SetTermRenderings(mergedRenderings);
			renderings.Save();
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets user's decision.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private static AlertResult GetUserOption(string message, AlertButtons buttons)
		{
			// Returns the button the user pressed, and the dialog title is localized.
			return Alert.Show(message, Localizer.Str("Pt6TermRenderingSupport_7", "Paratext"), buttons);
		}
		#endregion
	}
}
