using System;
using PtxUtils;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>
	/// One help topic, guide, dialog help text or snippet of the help data, in one language.
	/// </summary>
	public interface IHelpItem
	{
		string Id { get; }
		string TranslationLink { get; }
		string Language { get; }
		string Component { get; }
		string Question { get; }
		string Answer { get; }
		Enum<HelpTopicType> Type { get; }
		string Tags { get; }
		string[] TagsList { get; }
		string Keywords { get; }
		string AltSearchTerms { get; }
		string Dialogs { get; }
		Enum<HelpTopicPriority> Priority { get; }
		Enum<HelpTopicStatus> Status { get; }
		string YouTrackCases { get; }
		string CreatedBy { get; }
		DateTime CreatedOn { get; }
		string ModifiedBy { get; }
		DateTime ModifiedOn { get; }
		bool IsChanged { get; }
	}

	/// <summary>What kind of help an item is; the strings are those stored in the help data.</summary>
	public sealed class HelpTopicType : EnumType
	{
		public static readonly Enum<HelpTopicType> HelpTopic = new Enum<HelpTopicType>("HelpTopic");
		public static readonly Enum<HelpTopicType> Guide = new Enum<HelpTopicType>("Guide");
		public static readonly Enum<HelpTopicType> DialogHelp = new Enum<HelpTopicType>("DialogHelp");
		public static readonly Enum<HelpTopicType> TechTopic = new Enum<HelpTopicType>("TechTopic");
		public static readonly Enum<HelpTopicType> Snippet = new Enum<HelpTopicType>("Snippet");
	}

	/// <summary>How far the writing of a help item has got.</summary>
	public sealed class HelpTopicStatus : EnumType
	{
		public static readonly Enum<HelpTopicStatus> Draft = new Enum<HelpTopicStatus>("Draft");
		public static readonly Enum<HelpTopicStatus> Reviewed = new Enum<HelpTopicStatus>("Reviewed");
		public static readonly Enum<HelpTopicStatus> Complete = new Enum<HelpTopicStatus>("Complete");
	}

	/// <summary>How much a help item matters.</summary>
	public sealed class HelpTopicPriority : EnumType
	{
		public static readonly Enum<HelpTopicPriority> Essential = new Enum<HelpTopicPriority>("Essential");
		public static readonly Enum<HelpTopicPriority> High = new Enum<HelpTopicPriority>("High");
		public static readonly Enum<HelpTopicPriority> Medium = new Enum<HelpTopicPriority>("Medium");
		public static readonly Enum<HelpTopicPriority> Low = new Enum<HelpTopicPriority>("Low");
	}
}
