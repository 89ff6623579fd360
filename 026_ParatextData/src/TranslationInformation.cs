using PtxUtils;

namespace Paratext.Data
{
	/// <summary>
	/// What kind of project a project is and, for a derived project (back translation, daughter, study bible
	/// additions ...), the project it is based on. Kept in the settings as "Type:BaseName:BaseGuid".
	/// </summary>
	public class TranslationInformation
	{
		public TranslationInformation(Enum<ProjectType> type, string baseProjectName = "", HexId baseProjectGuid = null)
		{
			Type = type;
			BaseProjectName = baseProjectName ?? "";
			BaseProjectGuid = baseProjectGuid;
		}

		public Enum<ProjectType> Type { get; }

		public string BaseProjectName { get; }

		public HexId BaseProjectGuid { get; }

		/// <summary>The project this one is based on, if it is present.</summary>
		public ScrText BaseScrText
		{
			get
			{
				if (BaseProjectGuid == null && BaseProjectName == "")
					return null;
				return BaseProjectGuid != null
					? ScrTextCollection.FindById(BaseProjectGuid, BaseProjectName)
					: ScrTextCollection.Find(BaseProjectName);
			}
		}

		public bool BaseTranslationExists
		{
			get { return BaseScrText != null; }
		}

		/// <summary>True for a derived kind of project whose base project is present.</summary>
		public bool IsValidDerivedTranslation
		{
			get { return Type.IsDerivedType() && BaseTranslationExists; }
		}

		/// <summary>True when this is a back translation of the given project.</summary>
		public bool IsBackTranslationFor(ScrText scrText)
		{
			return Type == ProjectType.BackTranslation && IsDerivedFrom(scrText);
		}

		/// <summary>True when this project is based on the given project.</summary>
		public bool IsDerivedFrom(ScrText scrText)
		{
			if (scrText == null)
				return false;
			return BaseProjectGuid != null ? BaseProjectGuid == scrText.Guid : BaseProjectName == scrText.Name;
		}

		/// <summary>Parses the settings form; an empty or unknown value is a standard project.</summary>
		public static TranslationInformation Parse(string value)
		{
			if (string.IsNullOrEmpty(value))
				return new TranslationInformation(ProjectType.Standard);
			string[] parts = value.Split(':');
			var type = new Enum<ProjectType>(parts[0]);
			string baseName = parts.Length > 1 ? parts[1] : "";
			HexId baseGuid = parts.Length > 2 ? HexId.FromStrSafe(parts[2]) : null;
			return new TranslationInformation(type, baseName, baseGuid);
		}

		public override string ToString()
		{
			return Type + ":" + BaseProjectName + ":" + (BaseProjectGuid?.ToString() ?? "");
		}
	}
}
