using PtxUtils;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>
	/// The scrolling group of a window: windows of one group follow each other's reference. None follows no
	/// other window; Invisible is a group whose badge is not drawn.
	/// </summary>
	public sealed class ScrollGroup : EnumType
	{
		/// <summary>Name of the group of windows that follow no other window</summary>
		public const string NullName = "None";

		private ScrollGroup()
		{
		}

		public static readonly Enum<ScrollGroup> None = new Enum<ScrollGroup>(NullName);
		public static readonly Enum<ScrollGroup> A = new Enum<ScrollGroup>("A");
		public static readonly Enum<ScrollGroup> B = new Enum<ScrollGroup>("B");
		public static readonly Enum<ScrollGroup> C = new Enum<ScrollGroup>("C");
		public static readonly Enum<ScrollGroup> D = new Enum<ScrollGroup>("D");
		public static readonly Enum<ScrollGroup> E = new Enum<ScrollGroup>("E");
		public static readonly Enum<ScrollGroup> Invisible = new Enum<ScrollGroup>("Invisible");
	}
}
