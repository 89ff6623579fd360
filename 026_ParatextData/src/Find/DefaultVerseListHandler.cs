using System;

namespace Paratext.Data.Find
{
	/// <summary>
	/// A list with a fixed header that can't be built again; subclasses that can override
	/// <see cref="SupportsReload"/> and <see cref="ReloadList"/>.
	/// </summary>
	public class DefaultVerseListHandler : VerseListHandler
	{
		protected readonly string headerText;
		private readonly string headerTooltip;

		public DefaultVerseListHandler(string headerText, VerseListType type, string headerTooltip = null)
		{
			this.headerText = headerText;
			Type = type;
			this.headerTooltip = headerTooltip;
		}

		public virtual string LongHeader => headerText;

		public virtual string ShortHeader => headerText;

		public virtual string HeaderTooltip => headerTooltip;

		public VerseListType Type { get; }

		public virtual string Parameter => null;

		public virtual bool SupportsReload => false;

		public virtual void ReloadList(object owningForm)
		{
			throw new NotSupportedException("This list can't be built again.");
		}
	}
}
