/*
 * The host as an add-in's code calls it, in ordinary .NET types. It has the same members as
 * IHostContract, but with lists as IList, the font as one Font, the extractor type as
 * ExtractorType, and the calling add-in itself in place of a plug-in location string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AddInSideViews
{
	/// <summary>
	/// The host program as an add-in sees it.
	/// </summary>
	public interface IHost
	{
		IList<IKeyTerm> GetFactoryKeyTerms(string listTypeName, string glossLanguageId);
		IList<IKeyTerm> GetFactoryKeyTerms(string listTypeName, string glossLanguageId, int firstBCV, int lastBCV);
		IList<IKeyTerm> GetProjectKeyTerms(string projectName, string glossLanguageId);
		IList<string> GetProjectTermRenderings(string projectName, string termId, bool guessIfNotRendered);
		IList<int> GetTermOccurrences(string listTypeName, string projectName, string termId);
		/// <summary>
		/// One Font where IHostContract gives the font's name and size through out parameters.
		/// </summary>
		Font GetProjectFont(string projectName);
		void LookUpKeyTerm(string projectName, IList<string> terms);
		IScrExtractor GetScriptureExtractor(string projectName, ExtractorType type);
		/// <summary>
		/// The add-in passes itself here; the plug-in data and log calls of IHostContract take a
		/// location string in its place.
		/// </summary>
		string GetPlugInData(IParatextAddIn plugin, string projectName, string dataIdentifier);
		bool PutPlugInData(IParatextAddIn plugin, string projectName, string dataIdentifier, string data);
		DateTime GetPlugInDataLastModifiedTime(IParatextAddIn plugin, string projectName, string dataIdentifier);
		void WriteLineToLog(IParatextAddIn plugin, string line);
		string ApplicationName { get; }
		string ApplicationVersion { get; }
		string UserName { get; }
		string GetProjectLanguageId(string projectName, string operation);
		bool GetProjectRtoL(string projectName);
		string GetProjectVersificationName(string projectName);
		string GetProjectKeyTermListType(string projectName);
		string GetKeyTermListName(string listTypeName, string projectName);
		int GetCurrentRef(string versificationName);
		string GetCssStylesheet(string projectName);
		int GetLastChapter(int bookNum, string vrsName);
		int GetLastVerse(int bookNum, int chapterNum, string vrsName);
		int ChangeVersification(int reference, string vrsSourceName, string vrsDestName);
		string GetApplicationSetting(string settingName);
		string GetProjectSetting(string projectName, string settingName);
		string GetFigurePath(string projectName, bool local);
		string GetProjectKeyboard(string projectName);
		/// <summary>
		/// Leaving projectName out passes null.
		/// </summary>
		void GotoReference(int bbbcccvvv, string versificationName, string projectName = null);
	}
}
