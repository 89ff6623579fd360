/*
 * Wraps USFM parser tokens for plugins, one class per token kind over a shared base. Each token
 * stores the parser's verse reference and offset at construction and folds the state's booleans
 * into one flags value that the Is properties test. Marker, text and attribute tokens differ only
 * in which fields of the underlying Token they expose, and attributes reach plugins through
 * USFMAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Paratext.Data;
using Paratext.PluginInterfaces;

using ScrVers = SIL.Scripture.ScrVers;
using ScrVersType = SIL.Scripture.ScrVersType;
using VerseRef = SIL.Scripture.VerseRef;

namespace Paratext.Base.Plugins
{
	internal abstract class UsfmTokenBase : IUSFMToken
	{
		/// <summary>
		/// Set only in the constructor; each StateFlags bit mirrors one parser state check.
		/// </summary>
		private readonly StateFlags flags;

		protected UsfmTokenBase(UsfmToken token, UsfmParserState state)
		{
			Token = token;

			VerseRef = new VerseRefWrapper(state.VerseRef);
			VerseOffset = state.VerseOffset;

			if (state.IsSpecialText)
				flags |= StateFlags.Special;

			if (state.IsFigure)
				flags |= StateFlags.Figure;

			if (state.NoteTag != null)
				flags |= StateFlags.FootnoteOrCrossReference;

			// Metadata and PublishableVernacular are never both set: non-publishable text is
			// Metadata, publishable text is PublishableVernacular only when it is also vernacular,
			// and otherwise neither bit is set.
			if (!state.IsPublishable)
			{
				flags |= StateFlags.Metadata;
			}
			else if (state.IsPublishableVernacular)
			{
				flags |= StateFlags.PublishableVernacular;
			}

			if (state.IsVerseText)
				flags |= StateFlags.Scripture;
		}

		/// <inheritdoc />
		public UsfmToken Token { get; }

		/// <inheritdoc />
		public IVerseRef VerseRef { get; }

		/// <inheritdoc />
		public int VerseOffset { get; }

		/// <inheritdoc />
		public bool IsSpecial => flags.HasFlag(StateFlags.Special);

		/// <inheritdoc />
		public bool IsFigure => flags.HasFlag(StateFlags.Figure);

		/// <inheritdoc />
		public bool IsFootnoteOrCrossReference => flags.HasFlag(StateFlags.FootnoteOrCrossReference);

		/// <inheritdoc />
		public bool IsScripture => flags.HasFlag(StateFlags.Scripture);

		/// <inheritdoc />
		public bool IsMetadata => flags.HasFlag(StateFlags.Metadata);

		/// <inheritdoc />
		public bool IsPublishableVernacular => flags.HasFlag(StateFlags.PublishableVernacular);

		/// <inheritdoc />
		public override string ToString()
		{
			return Token.ToUsfm(true, true);
		}

		/// <summary>
		/// Each member is a separate bit, so several can combine; for example figure text inside
		/// verse text gives Figure | Scripture = 2 + 8 = 10.
		/// </summary>
		[Flags]
		private enum StateFlags
		{
			Special = 1 << 0,

			Figure = 1 << 1,

			FootnoteOrCrossReference = 1 << 2,

			Scripture = 1 << 3,

			Metadata = 1 << 4,

			PublishableVernacular = 1 << 5
		}
	}

	/// <summary>
	/// Data is null when the token has none, EndMarker is null for End tokens, and a token with no
	/// attribute list yields an empty sequence rather than null.
	/// </summary>
	internal sealed class UsfmMarkerToken : UsfmTokenBase, IUSFMMarkerToken
	{
		public UsfmMarkerToken(UsfmToken token, UsfmParserState state)
			: base(token, state)
		{
		}

		/// <inheritdoc />
		public MarkerType Type => PluginUtils.Convert(Token.Type);

		/// <inheritdoc />
		public string Marker => Token.Marker;

		/// <inheritdoc />
		public IEnumerable<IUSFMAttribute> Attributes => Token.Attributes?.Select(a => (IUSFMAttribute)new USFMAttribute(a)) ?? Enumerable.Empty<IUSFMAttribute>();

		/// <inheritdoc />
		public string Data => !Token.HasData ? null : Token.Data;

		/// <inheritdoc />
		public string EndMarker => Token.Type != UsfmTokenType.End ? Token.EndMarker : null;
	}

	internal sealed class UsfmTextToken : UsfmTokenBase, IUSFMTextToken
	{
		public UsfmTextToken(UsfmToken token, UsfmParserState state)
			: base(token, state)
		{
		}

		/// <inheritdoc />
		public string Text => Token.Text;
	}

	internal sealed class UsfmAttributeToken : UsfmTokenBase, IUSFMAttributeToken
	{
		public UsfmAttributeToken(UsfmToken token, UsfmParserState state)
			: base(token, state)
		{
		}

		/// <inheritdoc />
		public IEnumerable<IUSFMAttribute> Attributes
			=> Token.Attributes.Select(a => new USFMAttribute(a));
	}

	/// <summary>
	/// Reads the name, value and offset of the wrapped attribute on each access; the name comes
	/// from its InternalValue.
	/// </summary>
	internal sealed class USFMAttribute : IUSFMAttribute
	{
		private readonly NamedAttribute attribute;

		public USFMAttribute(NamedAttribute attribute)
		{
			this.attribute = attribute;
		}

		/// <inheritdoc />
		public string Name => attribute.Name.InternalValue;

		/// <inheritdoc />
		public string Value => attribute.Value;

		/// <inheritdoc />
		public int Offset => attribute.Offset;
	}
}
