using System;
using System.IO;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// A part of the projects that a write lock covers, or that a change notification is about. Scopes nest:
	/// all projects &gt; one entire project &gt; its text (&gt; a book &gt; a chapter), its data files, one file, its repository.
	/// </summary>
	public class WriteScope
	{
		private enum Kind
		{
			AllProjects,
			EntireProject,
			ProjectText,
			ProjectFiles,
			ProjectFile,
			ProjectData,
			ProjectRepository
		}

		private readonly Kind kind;
		private readonly string relFilePath;

		/// <summary>A scope covering all projects.</summary>
		public WriteScope() : this(Kind.AllProjects, null, 0, 0, null)
		{
		}

		private WriteScope(Kind kind, ScrText project, int bookNum, int chapterNum, string relFilePath)
		{
			this.kind = kind;
			Project = project;
			BookNum = bookNum;
			ChapterNum = chapterNum;
			this.relFilePath = relFilePath;
		}

		/// <summary>The project of the scope; null for all projects.</summary>
		public ScrText Project { get; }

		/// <summary>Book of a text scope (0 = all books).</summary>
		public int BookNum { get; }

		/// <summary>Chapter of a text scope (0 = all chapters).</summary>
		public int ChapterNum { get; }

		public static WriteScope AllProjects()
		{
			return new WriteScope();
		}

		public static WriteScope EntireProject(ScrText scrText)
		{
			return new WriteScope(Kind.EntireProject, scrText, 0, 0, null);
		}

		public static WriteScope ProjectText(ScrText scrText, int bookNum = 0, int chapterNum = 0)
		{
			return new WriteScope(Kind.ProjectText, scrText, bookNum, bookNum == 0 ? 0 : chapterNum, null);
		}

		/// <summary>All the files of a project other than its text.</summary>
		public static WriteScope ProjectFiles(ScrText scrText)
		{
			return new WriteScope(Kind.ProjectFiles, scrText, 0, 0, null);
		}

		/// <summary>One file (path relative to the project folder).</summary>
		public static WriteScope ProjectFile(ScrText scrText, string relFilePath)
		{
			return new WriteScope(Kind.ProjectFile, scrText, 0, 0, NormalizePath(relFilePath));
		}

		/// <summary>The project's text and files, but not its repository.</summary>
		public static WriteScope ProjectData(ScrText scrText)
		{
			return new WriteScope(Kind.ProjectData, scrText, 0, 0, null);
		}

		public static WriteScope ProjectRepository(ScrText scrText)
		{
			return new WriteScope(Kind.ProjectRepository, scrText, 0, 0, null);
		}

		/// <summary>The smallest scope that contains both scopes.</summary>
		public static WriteScope SmallestCommonContainer(WriteScope a, WriteScope b)
		{
			if (a == null)
				return b;
			if (b == null)
				return a;
			if (a.Contains(b))
				return a;
			if (b.Contains(a))
				return b;
			if (a.Project != b.Project)
				return AllProjects();
			if (a.kind == Kind.ProjectText && b.kind == Kind.ProjectText)
				return ProjectText(a.Project, a.BookNum == b.BookNum ? a.BookNum : 0, 0);
			if (a.kind != Kind.ProjectRepository && b.kind != Kind.ProjectRepository)
			{
				if ((a.kind == Kind.ProjectFile || a.kind == Kind.ProjectFiles) && (b.kind == Kind.ProjectFile || b.kind == Kind.ProjectFiles))
					return ProjectFiles(a.Project);
				return ProjectData(a.Project);
			}
			return EntireProject(a.Project);
		}

		public static bool Overlaps(WriteScope a, WriteScope b)
		{
			return a != null && a.Overlaps(b);
		}

		/// <summary>True when this scope covers all of the other scope.</summary>
		public bool Contains(WriteScope other)
		{
			if (other == null)
				return false;
			if (kind == Kind.AllProjects)
				return true;
			if (other.kind == Kind.AllProjects || Project != other.Project)
				return false;
			switch (kind)
			{
				case Kind.EntireProject:
					return true;
				case Kind.ProjectData:
					return other.kind != Kind.EntireProject && other.kind != Kind.ProjectRepository;
				case Kind.ProjectText:
					return other.kind == Kind.ProjectText && (BookNum == 0 ||
						(BookNum == other.BookNum && (ChapterNum == 0 || ChapterNum == other.ChapterNum)));
				case Kind.ProjectFiles:
					return other.kind == Kind.ProjectFiles || other.kind == Kind.ProjectFile;
				case Kind.ProjectFile:
					return other.kind == Kind.ProjectFile && string.Equals(relFilePath, other.relFilePath, StringComparison.OrdinalIgnoreCase);
				case Kind.ProjectRepository:
					return other.kind == Kind.ProjectRepository;
			}
			return false;
		}

		/// <summary>True when the two scopes share any part.</summary>
		public bool Overlaps(WriteScope other)
		{
			if (other == null)
				return false;
			if (Contains(other) || other.Contains(this))
				return true;
			// Different parts of a project: the repository (its history) is apart from the project's data, so Paratext
			// Live can hold both locks at once.
			return false;
		}

		/// <summary>True when a change in this scope may have changed the verse of the project.</summary>
		public bool ContainsVerse(ScrText scrText, VerseRef verse)
		{
			return OverlapsVerseRange(scrText, verse, verse);
		}

		/// <summary>True when a change in this scope may have changed text in the range of verses of the project.</summary>
		public bool OverlapsVerseRange(ScrText scrText, VerseRef first, VerseRef last)
		{
			if (first.BookNum != last.BookNum)
				return Overlaps(ProjectText(scrText));
			if (first.ChapterNum != last.ChapterNum)
				return Overlaps(ProjectText(scrText, first.BookNum));
			return Overlaps(ProjectText(scrText, first.BookNum, first.ChapterNum));
		}

		/// <summary>True when this scope covers a whole project (or all projects).</summary>
		public bool ContainsEntireProject()
		{
			return kind == Kind.AllProjects || kind == Kind.EntireProject;
		}

		private static string NormalizePath(string path)
		{
			return path?.Replace('\\', '/').Replace(Path.DirectorySeparatorChar, '/');
		}

		public override string ToString()
		{
			string text = kind.ToString();
			if (Project != null)
				text += " " + Project.Name;
			if (kind == Kind.ProjectText && BookNum != 0)
				text += " " + BookNum + (ChapterNum != 0 ? ":" + ChapterNum : "");
			if (relFilePath != null)
				text += " " + relFilePath;
			return text;
		}
	}
}
