/*
 * Lets add-in code call the host through the IHost view by wrapping a host-side IHostContract.
 * Most members pass straight through to the contract. List results are wrapped with
 * CollectionAdapters, and key terms and scripture extractors are wrapped through Adapt. Font
 * details come back as a name and size and are rebuilt into a Font. Plugin-data and logging calls
 * identify the calling add-in by the file location of its assembly.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Drawing;
using AddInSideViews;
using Contracts;
using Pipeline;

namespace AddInSideAdapters
{
	public sealed class ContractToViewAdapter_IHost : IHost
	{
		private readonly IHostContract source;
		/// <summary>
		/// Created from the contract in the constructor and held for this adapter's lifetime, so
		/// the contract's lifetime token stays acquired while the adapter is reachable.
		/// </summary>
		private readonly ContractHandle handle;

		public ContractToViewAdapter_IHost(IHostContract source)
		{
			this.source = source;
			handle = new ContractHandle(source);
		}
		public IList<IKeyTerm> GetFactoryKeyTerms(string listTypeName, string glossLanguageId)
		{
			// The contract list is wrapped rather than copied into a local list. Adapt converts
			// elements in each direction, and a null element maps to null in either direction.
			return CollectionAdapters.ToIList<IKeyTermContract, IKeyTerm>(source.GetFactoryKeyTerms(listTypeName, glossLanguageId), Adapt.ToView<IKeyTermContract, IKeyTerm, ContractToViewAdapter_IKeyTerm>, Adapt.ToContract<IKeyTerm, IKeyTermContract, ViewToContractAdapter_IKeyTerm>);

		}

		public IList<IKeyTerm> GetFactoryKeyTerms(string listTypeName, string glossLanguageId, int firstBCV, int lastBCV)
		{
			return CollectionAdapters.ToIList<IKeyTermContract, IKeyTerm>(source.GetFactoryKeyTerms(listTypeName, glossLanguageId, firstBCV, lastBCV), Adapt.ToView<IKeyTermContract, IKeyTerm, ContractToViewAdapter_IKeyTerm>, Adapt.ToContract<IKeyTerm, IKeyTermContract, ViewToContractAdapter_IKeyTerm>);

		}

		public IList<IKeyTerm> GetProjectKeyTerms(string projectName, string glossLanguageId)
		{
			// Uses Adapt's non-generic IKeyTerm overloads. These call the adapter constructors
			// directly instead of finding them by reflection, so elements are converted the same
			// way as in the overloads above.
			return CollectionAdapters.ToIList<IKeyTermContract, IKeyTerm>(source.GetProjectKeyTerms(projectName, glossLanguageId), Adapt.ToView, Adapt.ToContract);
		}

		public IList<string> GetProjectTermRenderings(string projectName, string termId, bool guessIfNotRendered)
		{
			// Strings and ints cross the boundary without per-element adapters, so the plain
			// ToIList overload is enough here and for GetTermOccurrences.
			return CollectionAdapters.ToIList(source.GetProjectTermRenderings(projectName, termId, guessIfNotRendered));
		}

		public IList<int> GetTermOccurrences(string listTypeName, string projectName, string termId)
		{
			return CollectionAdapters.ToIList(source.GetTermOccurrences(listTypeName, projectName, termId));
		}

		public Font GetProjectFont(string projectName)
		{
			string name; float size;
			// The contract returns the font only as a name and a size through out parameters.
			source.GetProjectFontInfo(projectName, out name, out size);
			// A Font is built only when a name came back and the size is positive. For example,
			// size 0 yields null, so callers must handle a null font.
			if (name != null && size > 0)
				return new Font(name, size);
			return null;
		}

		public void LookUpKeyTerm(string projectName, IList<string> terms)
		{
			// The caller's list is wrapped as an IListContract so it can be passed to the host.
			source.LookUpKeyTerm(projectName, CollectionAdapters.ToIListContract(terms));
		}

		public IScrExtractor GetScriptureExtractor(string projectName, ExtractorType type)
		{
			// The enum is sent as its integer value. A null contract from the host gives a null
			// extractor view.
			return Adapt.ToView<IScrExtractorContract, IScrExtractor, ContractToViewAdapter_IScrExtractor>(source.GetScriptureExtractor(projectName, (int)type));
		}

		public string GetPlugInData(IParatextAddIn plugin, string projectName, string dataIdentifier)
		{
			return source.GetPlugInData(GetPluginLocation(plugin), projectName, dataIdentifier);
		}

		public bool PutPlugInData(IParatextAddIn plugin, string projectName, string dataIdentifier, string data)
		{
			return source.PutPlugInData(GetPluginLocation(plugin), projectName, dataIdentifier, data);
		}

		public DateTime GetPlugInDataLastModifiedTime(IParatextAddIn plugin, string projectName, string dataIdentifier)
		{
			return source.GetPlugInDataLastModifiedTime(GetPluginLocation(plugin), projectName, dataIdentifier);
		}

		public void WriteLineToLog(IParatextAddIn plugin, string line)
		{
			source.WriteLineToLog(GetPluginLocation(plugin), line);
		}

		private static string GetPluginLocation(IParatextAddIn plugin)
		{
			// A null plugin sends a null location to the host instead of throwing.
			return plugin != null ? plugin.GetType().Assembly.Location : null;
		}

		/// <summary>
		/// This and the other properties read the contract on every access; nothing is cached.
		/// </summary>
		public string ApplicationName
		{
			get { return source.ApplicationName; }
		}

		public string ApplicationVersion
		{
			get { return source.ApplicationVersion; }
		}

		public string UserName
		{
			get { return source.UserName; }
		}

		public string GetProjectLanguageId(string projectName, string operation)
		{
			return source.GetProjectLanguageId(projectName, operation);
		}

		public bool GetProjectRtoL(string projectName)
		{
			return source.GetProjectRtoL(projectName);
		}

		public string GetProjectVersificationName(string projectName)
		{
			return source.GetProjectVersificationName(projectName);
		}

		public string GetProjectKeyTermListType(string projectName)
		{
			return source.GetProjectKeyTermListType(projectName);
		}

		public string GetKeyTermListName(string listTypeName, string projectName)
		{
			return source.GetKeyTermListName(listTypeName, projectName);
		}

		public int GetCurrentRef(string versificationName)
		{
			return source.GetCurrentRef(versificationName);
		}

		public string GetCssStylesheet(string projectName)
		{
			return source.GetCssStylesheet(projectName);
		}

		public int GetLastChapter(int bookNum, string vrsName)
		{
			return source.GetLastChapter(bookNum, vrsName);
		}

		public int GetLastVerse(int bookNum, int chapterNum, string vrsName)
		{
			return source.GetLastVerse(bookNum, chapterNum, vrsName);
		}

		public int ChangeVersification(int reference, string vrsSourceName, string vrsDestName)
		{
			return source.ChangeVersification(reference, vrsSourceName, vrsDestName);
		}

		public string GetApplicationSetting(string settingName)
		{
			return source.GetApplicationSetting(settingName);
		}

		public string GetProjectSetting(string projectName, string settingName)
		{
			return source.GetProjectSetting(projectName, settingName);
		}

		public string GetFigurePath(string projectName, bool local)
		{
			return source.GetFigurePath(projectName, local);
		}

		public string GetProjectKeyboard(string projectName)
		{
			return source.GetProjectKeyboard(projectName);
		}
		/// <summary>
		/// When projectName is omitted, its default of null is forwarded unchanged to the contract.
		/// </summary>
		public void GotoReference(int bbbcccvvv, string versificationName, string projectName = null)
		{
			source.GotoReference(bbbcccvvv, versificationName, projectName);
		}

	}

   }
