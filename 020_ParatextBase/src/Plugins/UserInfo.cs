/*
 * Hands a user name to plugins, built from a ParatextUser or a plain string, and compares it to
 * strings by exact, case-sensitive match.
 */
using System;

using Paratext.Data.Users;
using Paratext.PluginInterfaces;

namespace Paratext.Base.Plugins
{
	internal class UserInfo : IUserInfo, IEquatable<string>
	{
		public UserInfo(ParatextUser user)
			: this(user.Name)
		{
		}

		public UserInfo(string username)
		{
			Name = username;
		}

		/// <inheritdoc />
		public string Name { get; }

		/// <inheritdoc />
		public bool Equals(string other)
		{
			return other != null && Name.Equals(other);
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return Name;
		}
	}
}
