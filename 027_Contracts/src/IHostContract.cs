/*
 * Declares, as a System.AddIn contract, what an add-in can ask of the host: key terms with their
 * renderings and occurrences, project fonts, settings and versification, stored plug-in data,
 * logging and navigation. It matches IHost member for member, but every parameter and result is a
 * type the add-in boundary can carry. IHost's IList becomes IListContract, its ExtractorType
 * becomes an int, its IParatextAddIn becomes the plug-in's location string, and GetProjectFont
 * becomes GetProjectFontInfo.
 */
using System;
using System.AddIn.Contract;

namespace Contracts
{
	/// <summary>
	/// What the host program offers its add-ins. A font crosses as its name and size, a plug-in as the
	/// location of its assembly, an extractor type as its int value.
	/// </summary>
	public interface IHostContract : IContract
	{
		IListContract<IKeyTermContract> GetFactoryKeyTerms(string listTypeName, string glossLanguageId);
		IListContract<IKeyTermContract> GetFactoryKeyTerms(string listTypeName, string glossLanguageId, int firstBCV, int lastBCV);
		IListContract<IKeyTermContract> GetProjectKeyTerms(string projectName, string glossLanguageId);
		IListContract<string> GetProjectTermRenderings(string projectName, string termId, bool guessIfNotRendered);
		IListContract<int> GetTermOccurrences(string listTypeName, string projectName, string termId);
		void GetProjectFontInfo(string projectName, out string name, out float size);
		void LookUpKeyTerm(string projectName, IListContract<string> terms);
		IScrExtractorContract GetScriptureExtractor(string projectName, int type);
		/// <summary>
		/// Plug-in data is addressed by plug-in location, project and data identifier;
		/// PutPlugInData and GetPlugInDataLastModifiedTime take the same three.
		/// </summary>
		string GetPlugInData(string pluginLocation, string projectName, string dataIdentifier);
		bool PutPlugInData(string pluginLocation, string projectName, string dataIdentifier, string data);
		DateTime GetPlugInDataLastModifiedTime(string pluginLocation, string projectName, string dataIdentifier);
		void WriteLineToLog(string pluginLocation, string line);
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
		/// projectName has no default here, while IHost lets it be left out as null.
		/// </summary>
		void GotoReference(int bbbcccvvv, string versificationName, string projectName);
	}
}
