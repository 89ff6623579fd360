using System;

namespace Paratext.Data.Checking
{
	/// <summary>How long a check takes to run</summary>
	public enum Cost
	{
		/// <summary>A check without the attribute</summary>
		Normal,
		/// <summary>A check that takes long (e.g. it reads other books or files)</summary>
		Slow,
	}

	/// <summary>
	/// Marks a check class with how long it takes to run.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CostAttribute : Attribute
	{
		public CostAttribute(Cost cost)
		{
			Cost = cost;
		}

		public Cost Cost { get; }
	}
}
