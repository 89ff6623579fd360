/*
 * Presents a SIL.Scripture VerseRef to plugins as IVerseRef, and VersificationWrapper reads the
 * underlying value back through Reference. Simple properties read straight from the wrapped
 * reference, while Versification and AllVerses build new wrapper objects on each access. The
 * navigation methods assign Reference to a local, move it with the project's present books as
 * bounds, and wrap the result, returning null when the move fails. Equality and ordering compare
 * underlying VerseRef values, with other IVerseRef implementations converted through
 * PluginUtils.Convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Paratext.Data;
using Paratext.PluginInterfaces;

using SIL.Scripture;

using BookSet = SIL.Scripture.BookSet;
using ScrVersType = SIL.Scripture.ScrVersType;

namespace Paratext.Base.Plugins
{
	/// <inheritdoc cref="IVerseRef" />
	/// <inheritdoc cref="IEquatable{IVerseRef}" />
	/// <inheritdoc cref="IComparable{IVerseRef}" />
	internal sealed class VerseRefWrapper : IVerseRef, IEquatable<IVerseRef>, IComparable<IVerseRef>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="VerseRefWrapper"/> class.
		/// </summary>
		public VerseRefWrapper(VerseRef vref)
		{
			Reference = vref;
		}

		/// <summary>
		/// Gets the reference being wrapped.
		/// </summary>
		/// <value>
		/// The reference being wrapped.
		/// </value>
		public VerseRef Reference { get; }

		/// <inheritdoc />
		public string BookCode => Reference.Book;

		/// <inheritdoc />
		public int BookNum => Reference.BookNum;

		/// <inheritdoc />
		public int ChapterNum => Reference.ChapterNum;

		/// <inheritdoc />
		public int VerseNum => Reference.VerseNum;

		/// <inheritdoc />
		public int BBBCCCVVV => Reference.BBBCCCVVV;

		/// <inheritdoc />
		public IVersification Versification => new VersificationWrapper(Reference.Versification);

		/// <inheritdoc />
		public bool RepresentsMultipleVerses => Reference.HasMultiple;

		/// <inheritdoc />
		public IReadOnlyList<IVerseRef> AllVerses => Reference.AllVerses(false).Select(v => new VerseRefWrapper(v)).ToList();

		/// <inheritdoc />
		public IVerseRef ChangeVersification(IVersification newVersification)
		{
			// Null and conversion failures are both reported as ParatextPluginException, with the
			// ArgumentNullException or ArgumentException as inner exception.
			if (newVersification == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(newVersification)));

			VerseRef result = Reference;
			// A null result from PluginUtils.Convert stops the change; the message ties that case
			// to a customized versification.
			ScrVers versificationScr = PluginUtils.Convert(newVersification) ??
				throw new ParatextPluginException(
					new ArgumentException("Cannot change the versification from a customized type.", nameof(newVersification)));
			result.ChangeVersification(versificationScr);

			return new VerseRefWrapper(result);
		}

		/// <inheritdoc />
		public IVerseRef GetPreviousVerse(IProject project)
		{
			VerseRef result = Reference;
			// The project limits the move to its present books; a false return means the move did
			// not succeed, and null is returned instead of a wrapper. The other five navigation
			// methods follow the same pattern.
			if (!result.PreviousVerse(GetBooksFromProject(project)))
				return null;

			return new VerseRefWrapper(result);
		}

		/// <inheritdoc />
		public IVerseRef GetNextVerse(IProject project)
		{
			VerseRef result = Reference;
			if (!result.NextVerse(GetBooksFromProject(project)))
				return null;

			return new VerseRefWrapper(result);
		}

		/// <inheritdoc />
		public IVerseRef GetPreviousChapter(IProject project)
		{
			VerseRef result = Reference;
			if (!result.PreviousChapter(GetBooksFromProject(project)))
				return null;

			return new VerseRefWrapper(result);
		}

		/// <inheritdoc />
		public IVerseRef GetNextChapter(IProject project)
		{
			VerseRef result = Reference;
			if (!result.NextChapter(GetBooksFromProject(project)))
				return null;

			return new VerseRefWrapper(result);
		}

		/// <inheritdoc />
		public IVerseRef GetPreviousBook(IProject project)
		{
			VerseRef result = Reference;
			if (!result.PreviousBook(GetBooksFromProject(project)))
				return null;

			return new VerseRefWrapper(result);
		}

		/// <inheritdoc />
		public IVerseRef GetNextBook(IProject project)
		{
			VerseRef result = Reference;
			if (!result.NextBook(GetBooksFromProject(project)))
				return null;

			return new VerseRefWrapper(result);
		}

		/// <inheritdoc />
		public bool Equals(IVerseRef other)
		{
			// A null other gives false, and any IVerseRef is first converted to a VerseRef, so
			// wrappers and other implementations compare by value.
			return other != null && Reference.Equals(PluginUtils.Convert(other));
		}

		/// <inheritdoc />
		public int CompareTo(IVerseRef other)
		{
			return Reference.CompareTo(PluginUtils.Convert(other));
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return Reference.GetHashCode();
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			// Equal to another wrapper or to a bare VerseRef with the same value; the hash also
			// comes from Reference, so equal wrappers share a hash.
			return (obj is VerseRefWrapper wrapper && wrapper.Reference.Equals(Reference)) || (obj is VerseRef verseRef && verseRef.Equals(Reference));
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return Reference.ToString();
		}

		/// <summary>
		/// Gets a <see cref="BookSet"/> for a project.
		/// </summary>
		private static BookSet GetBooksFromProject(IProject project)
		{
			// The cast means the project passed in must also implement IReadOnlyProject.
			return PluginUtils.Convert((IReadOnlyProject)project).BooksPresentSet;
		}
	}
}
