namespace Paratext.Data.Users
{
	/// <summary>
	/// A user of the program: the name projects know him by and his email address.
	/// </summary>
	public class ParatextUser
	{
		public ParatextUser(string name, string emailAddress = "")
		{
			Name = name ?? "";
			EmailAddress = emailAddress ?? "";
		}

		public string Name { get; protected set; }

		public string EmailAddress { get; protected set; }

		/// <summary>Project a guest user may work on (empty for a full user)</summary>
		public string GuestProjectName { get; protected set; } = "";

		/// <summary>May see the usage data the program collects</summary>
		public bool HasAnalyticsAccess { get; protected set; }

		/// <summary>A guest works on a single project only</summary>
		public bool IsGuest => !string.IsNullOrEmpty(GuestProjectName);

		public override string ToString()
		{
			return Name;
		}
	}
}
