/*
 * Presents a SIL.Scripture ScrVers to plugins as IVersification. Last chapter, last verse and
 * exclusion lookups go straight to the wrapped versification. CreateReference and
 * ChangeVersification build VerseRef values in it and hand them back as VerseRefWrapper objects.
 * References that cannot be built come back as null, and bad arguments are thrown as
 * ParatextPluginException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PtxUtils;

using Paratext.Data;
using Paratext.PluginInterfaces;

using ScrVers = SIL.Scripture.ScrVers;
using ScrVersType = SIL.Scripture.ScrVersType;
using VerseRef = SIL.Scripture.VerseRef;
using VerseRefException = SIL.Scripture.VerseRefException;

namespace Paratext.Base.Plugins
{
	internal sealed class VersificationWrapper : IVersification, IEquatable<IVersification>
	{
		public VersificationWrapper(ScrVers versification)
		{
			Versification = versification;
		}

		public ScrVers Versification { get; }

		/// <inheritdoc />
		public StandardScrVersType Type
		{
			get
			{
				// A null versification reports Original; a customized one reports the type it is
				// based on, and a type PluginUtils.Convert cannot map also falls back to Original.
				if (Versification == null)
					return StandardScrVersType.Original;

				ScrVersType verseType = Versification.IsCustomized
					? Versification.BaseVersification.Type
					: Versification.Type;
				try
				{
					return PluginUtils.Convert(verseType);
				}
				catch
				{
					return StandardScrVersType.Original;
				}
			}
		}

		/// <inheritdoc />
		public bool IsCustomized => Versification?.IsCustomized ?? false;

		/// <inheritdoc />
		public int GetLastChapter(int bookNum)
		{
			return Versification.GetLastChapter(bookNum);
		}

		/// <inheritdoc />
		public int GetLastVerse(int book, int chapter)
		{
			return Versification.GetLastVerse(book, chapter);
		}

		/// <inheritdoc />
		public IVerseRef CreateReference(int bookNum, int chapterNum, int verseNum)
		{
			try
			{
				VerseRef verseRef = new VerseRef(bookNum, chapterNum, verseNum, Versification);
				// An invalid reference, or one that throws VerseRefException while being built,
				// yields null instead of an exception.
				return verseRef.Valid ? new VerseRefWrapper(verseRef) : null;
			}
			catch (VerseRefException)
			{
				return null;
			}
		}

		/// <inheritdoc />
		public IVerseRef CreateReference(string refStr)
		{
			if (refStr == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(refStr)));

			try
			{
				VerseRef verseRef = new VerseRef(refStr, Versification);
				return verseRef.Valid ? new VerseRefWrapper(verseRef) : null;
			}
			catch (VerseRefException)
			{
				return null;
			}
		}

		/// <inheritdoc />
		public IVerseRef ChangeVersification(IVerseRef verseRef)
		{
			if (verseRef == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(verseRef)));

			// Three routes: a VerseRefWrapper is mapped with ranges kept; a reference with no
			// versification has its BBBCCCVVV number reused unchanged in this versification; any
			// other non-customized reference is mapped from a versification built from its
			// standard type.
			if (verseRef is VerseRefWrapper wrapper)
			{
				VerseRef result = wrapper.Reference;
				Versification.ChangeVersificationWithRanges(result, out result);
				return new VerseRefWrapper(result);
			}

			if (verseRef.Versification == null)
				return new VerseRefWrapper(new VerseRef(verseRef.BBBCCCVVV, Versification));

			if (verseRef.Versification.IsCustomized)
			{
				throw new ParatextPluginException(new ArgumentException("Cannot change the versification from a customized type."));
			}

			ScrVersType oldType = PluginUtils.Convert(verseRef.Versification.Type);
			// An Unknown type gives a null source versification.
			ScrVers oldVersification = oldType == ScrVersType.Unknown ? null : new ScrVers(oldType);
			if (verseRef.RepresentsMultipleVerses)
			{
				// Each verse of a range is mapped on its own. The new verse numbers are joined by
				// ListUtils.CreateRangeString with spaces removed and parsed back with the book
				// code and the first mapped verse's chapter, so only that one chapter is used.
				List<VerseRef> changedVRefs = verseRef.AllVerses.Select(v =>
				{
					// plugin verserefs cannot have a customized versification, so NRSV/Original is what we want.
					var vref = new VerseRef(v.BBBCCCVVV, oldVersification);
					vref.ChangeVersification(Versification);
					return vref;
				}).ToList();

				string verseString = ListUtils.CreateRangeString(changedVRefs.Select(v => v.VerseNum), n => n.ToString()).Replace(" ", "");
				return new VerseRefWrapper(new VerseRef(verseRef.BookCode + " " + changedVRefs[0].Chapter + ":" + verseString, Versification));
			}

			return new VerseRefWrapper(new VerseRef(Versification.ChangeVersification(verseRef.BBBCCCVVV, oldVersification), Versification));
		}

		/// <inheritdoc />
		public bool IsExcluded(int bbbcccvvv)
		{
			// BBBCCCVVV packs book × 1000000 + chapter × 1000 + verse, so 40005003 is book 40,
			// chapter 5, verse 3. The lower bound 1001000 is book 1, chapter 1, verse 0, and the
			// upper bound is the last canon book at chapter 999, verse 999.
			if (bbbcccvvv < 1001000 || bbbcccvvv > new VerseRef(SIL.Scripture.Canon.LastBook, 999, 999).BBBCCCVVV)
			{
				throw new ParatextPluginException(new ArgumentOutOfRangeException(nameof(bbbcccvvv), bbbcccvvv,
					"Must be a valid BBBCCCVVV reference."));
			}
			return Versification.IsExcluded(bbbcccvvv);
		}

		/// <inheritdoc />
		public bool Equals(IVersification other)
		{
			return other != null && Equals(Versification, PluginUtils.Convert(other));
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return Versification.GetHashCode();
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return (obj is VersificationWrapper wrapper && wrapper.Versification == Versification) ||
					(obj is ScrVers scr && scr == Versification);
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return Versification.ToString();
		}
	}
}
