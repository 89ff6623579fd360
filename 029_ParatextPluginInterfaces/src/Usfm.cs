/*
 * Read-only views of parsed USFM tokens for plug-ins. Every token has a verse reference, an offset
 * within that verse and flags for the kind of text it belongs to. Marker, text and attribute
 * tokens add their own data, and MarkerType tells which kind of marker a marker token is.
 */
using System.Collections.Generic;

namespace Paratext.PluginInterfaces
{
	/// <summary>A token of USFM text with where it stands</summary>
	public interface IUSFMToken
	{
		IVerseRef VerseRef { get; }
		int VerseOffset { get; }
		bool IsSpecial { get; }
		bool IsFigure { get; }
		bool IsFootnoteOrCrossReference { get; }
		bool IsScripture { get; }
		bool IsMetadata { get; }
		bool IsPublishableVernacular { get; }
	}

	public interface IUSFMMarkerToken : IUSFMToken
	{
		MarkerType Type { get; }
		string Marker { get; }
		IEnumerable<IUSFMAttribute> Attributes { get; }
		string Data { get; }
		string EndMarker { get; }
	}

	public interface IUSFMTextToken : IUSFMToken
	{
		string Text { get; }
	}

	public interface IUSFMAttributeToken : IUSFMToken
	{
		IEnumerable<IUSFMAttribute> Attributes { get; }
	}

	public interface IUSFMAttribute
	{
		string Name { get; }
		string Value { get; }
		int Offset { get; }
	}

	public enum MarkerType
	{
		Book,
		Chapter,
		Verse,
		Paragraph,
		Character,
		Note,
		End,
		Milestone,
		MilestoneEnd,
		Unknown
	}
}
