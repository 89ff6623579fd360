/*
 * Exports a project's books as USX files into the folder typed in the form. For each book,
 * ExportBook normalizes the USFM and passes it through a JumpDecorater, which is created on first
 * use and then shared by later books. Any reference errors set a message. The book is then written
 * either as one USX file or as several peripheral files. File names come from GetFilePath, which
 * reads the folder box each time it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using System.ComponentModel;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;
using Paratext;
using SIL.IO;
using SIL.Scripture;
using static NetLoc.ParatextLocalizer;

namespace Paratext.ToolsMenu
{
	public class ExportUsxForm : ExportBaseForm, IModalWindow, IExportBaseForm
	{
		private IContainer components;
		private ThemeExtender theme;

		private JumpDecorater decorater;

		public ExportUsxForm(ScrText scrText) : base(scrText)
		{
			InitializeComponent();

			// Currently on the option for all books is supported.
			uiCurrentBool.Enabled = false;
			uiCurrentBool.Hide();
			uiAllBooks.Enabled = false;
			Ctrl(this);

			// The project's local/USX subfolder is the folder passed as the default.
			LoadSavedSettingsOrDefault(this,
				Path.Combine(scrText.Directory,
					Path.Combine("local", "USX")),
				uiExportFolder, cbOpenFileLocation);
			// Fills the "{0}" placeholder that InitializeComponent put in the title, so this step
			// must come after that call.
			Text = string.Format(Text, scrText.Name);

		}


		public void ExportBook(int bookNum)
		{
			if (decorater == null)
				decorater = new JumpDecorater(scrText);

			string usfm = UsfmToken.NormalizeUsfm(scrText, bookNum, scrText.GetText(bookNum));
			usfm = decorater.Decorate(usfm, new VerseRef(bookNum, 1, 0, scrText.Settings.Versification),
				out var errorList);
			// The message is only set here, never cleared, so one book with errors leaves it set
			// for the rest of the export.
			if (errorList.Count > 0)
				exportErrorMsg = Localizer.Str("ExportUsxForm_1",
					"Some invalid references were found during the export, run the References check to get more details.");

			// A book is written as a single file when it cannot hold peripherals or when its text
			// has no \periph marker, matched without regard to case.
			if (!CanonX.BookSupportsPeriphMarkers(bookNum) || usfm.IndexOf("\\periph", StringComparison.OrdinalIgnoreCase) == -1)
				ExportRegularBook(bookNum, usfm);
			else
				ExportPeripheralBook(bookNum, usfm);

		}

		public string GetFilePath(int bookNum)
		{
			string folder = uiExportFolder.Text;
			// Book 40 with id MAT gives "040MAT.usx", because the number is zero-padded to three
			// digits.
			return Path.Combine(folder, string.Format("{0:000}{1}.usx", bookNum, Canon.BookNumberToId(bookNum)));
		}

		private void ExportRegularBook(int bookNum, string usfm)
		{
			string path = GetFilePath(bookNum);
			var settings = new XmlWriterSettings { Indent = true, NewLineChars = "\r\n" };
			using (XmlWriter writer = XmlWriter.Create(path, settings))
				UsfmToUsx.ConvertToXmlWriter(scrText, bookNum, usfm, writer, true, null);
		}

		private void ExportPeripheralBook(int bookNum, string usfm)
		{
			string path = GetFilePath(bookNum);
			// Removes the 4-character ".usx" extension to leave a base name that the peripheral
			// suffixes are added to.
			path = path.Substring(0, path.Length - 4);

			SortedDictionary<string, string> usxPerInsdex =
			                                 UsfmToUsx.ConvertPeripheralBook(scrText, scrText.ScrStylesheet(bookNum), usfm);
			foreach (var keyValue in usxPerInsdex)
			{
				// An empty key writes base.usx, and a key such as "X" writes base_X.usx.
				string filePath = keyValue.Key == "" ? path + ".usx" : path + "_" + keyValue.Key + ".usx";
				RobustFile.WriteAllText(filePath, keyValue.Value, System.Text.Encoding.UTF8);
			}
		}


		public AlertResult ShowModalWindow(IComponent owningControl = null) =>
					ShowDialog(owningControl as Control).ToAlertResult();

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}



		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			theme = new Paratext.Base.Themes.ThemeExtender();
			((System.ComponentModel.ISupportInitialize)(theme)).BeginInit();
			SuspendLayout();
			// 
			// ExportUsxForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			ClientSize = new System.Drawing.Size(394, 299);
			Name = "ExportUsxForm";
			Text = "Export Project to USX: {0}";
			((System.ComponentModel.ISupportInitialize)(theme)).EndInit();
			ResumeLayout(false);

		}
		#endregion
	}

}
