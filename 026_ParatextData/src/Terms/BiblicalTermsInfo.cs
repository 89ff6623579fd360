using System;
using System.IO;

namespace Paratext.Data.Terms
{
	/// <summary>The kinds of biblical terms lists.</summary>
	public enum BiblicalTermsListType
	{
		/// <summary>The major biblical terms list shipped with the program</summary>
		Major,
		/// <summary>All the biblical terms shipped with the program</summary>
		All,
		/// <summary>An older list shipped with the program</summary>
		Pt,
		/// <summary>A list of an older version's format shipped with the program</summary>
		Pt6,
		/// <summary>A list kept in a project folder</summary>
		Project,
	}

	public static class BiblicalTermsListTypeExtensions
	{
		public static bool IsProjectList(this BiblicalTermsListType listType)
		{
			return listType == BiblicalTermsListType.Project;
		}
	}

	/// <summary>
	/// Which biblical terms list a project uses: a standard list shipped with the program or a
	/// list file in a project.
	/// </summary>
	public sealed class BiblicalTermsInfo : IEquatable<BiblicalTermsInfo>
	{
		/// <summary>The folder the standard lists ship in (Terms/Lists beside the program).</summary>
		public static string StandardListsFolder => Path.Combine(ParatextInfo.BaseFolder, "Terms", "Lists");

		public BiblicalTermsInfo(BiblicalTermsListType listType)
			: this(StandardFileName(listType), null, listType)
		{
		}

		public BiblicalTermsInfo(string fileName, ScrText scrText, BiblicalTermsListType listType)
		{
			FileName = fileName;
			ScrText = scrText;
			ListType = listType;
		}

		public string FileName { get; }
		public ScrText ScrText { get; }
		public BiblicalTermsListType ListType { get; }
		public string ScrTextName => ScrText?.Name ?? "";

		/// <summary>Full path of the list file</summary>
		public string FullPath => Path.IsPathRooted(FileName) ? FileName : ListType.IsProjectList() ? Path.Combine(ScrText.Directory, FileName) : Path.Combine(StandardListsFolder, FileName);

		/// <summary>The list's name as shown to the user</summary>
		public string Display => ListType.IsProjectList() ? ScrTextName + ": " + Path.GetFileNameWithoutExtension(FileName) : Path.GetFileNameWithoutExtension(FileName);

		private static string StandardFileName(BiblicalTermsListType listType)
		{
			switch (listType)
			{
				case BiblicalTermsListType.Major: return "BiblicalTerms.xml";
				case BiblicalTermsListType.All: return "AllBiblicalTerms.xml";
				case BiblicalTermsListType.Pt: return "BiblicalTermsP6NT.xml";
				case BiblicalTermsListType.Pt6: return "BiblicalTermsP6.xml";
				default: throw new ArgumentException("A project list needs its project and file name", nameof(listType));
			}
		}

		public bool Equals(BiblicalTermsInfo other)
		{
			return other != null && other.ListType == ListType && other.FileName == FileName && other.ScrTextName == ScrTextName;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as BiblicalTermsInfo);
		}

		public override int GetHashCode()
		{
			return (FileName ?? "").GetHashCode() ^ ScrTextName.GetHashCode() ^ (int)ListType;
		}

		public override string ToString()
		{
			return Display;
		}
	}
}
