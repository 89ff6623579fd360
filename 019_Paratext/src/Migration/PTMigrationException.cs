using System;

namespace Paratext.Migration
{
	/// <summary>A project could not be brought up to date (e.g. the user gave no language identifier it needs).</summary>
	public class PTMigrationException : Exception
	{
		public PTMigrationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
