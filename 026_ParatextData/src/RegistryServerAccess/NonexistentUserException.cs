using System;

namespace Paratext.Data.RegistryServerAccess
{
	/// <summary>The registry knows no user of (or like) the name asked about.</summary>
	public class NonexistentUserException : Exception
	{
		public NonexistentUserException(string userName)
			: base(string.Format("No registered user matches '{0}'", userName))
		{
			UserName = userName;
		}

		public string UserName { get; }
	}
}
