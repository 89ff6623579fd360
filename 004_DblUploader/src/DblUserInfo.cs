using Newtonsoft.Json;
using System;

namespace DblUploader
{
	/// <summary>
	/// Information about the DBL user.
	/// </summary>
	public sealed class DblUserInfo
	{
		/// <summary>
		/// Gets or sets the first name.
		/// </summary>
		/// <value>
		/// The first name.
		/// </value>
		[JsonProperty("firstName")]
		public string FirstName { get; set; }

		/// <summary>
		/// Gets or sets the last name.
		/// </summary>
		/// <value>
		/// The last name.
		/// </value>
		[JsonProperty("lastName")]
		public string LastName { get; set; }

		/// <summary>
		/// Gets or sets the member since date.
		/// </summary>
		/// <value>
		/// The member since.
		/// </value>
		[JsonProperty("memberSince")]
		public DateTime MemberSince { get; set; }

		/// <summary>
		/// Gets or sets the phone number.
		/// </summary>
		/// <value>
		/// The phone number.
		/// </value>
		[JsonProperty("phone")]
		public string Phone { get; set; }

		/// <summary>
		/// Gets or sets the bio.
		/// </summary>
		/// <value>
		/// The bio.
		/// </value>
		[JsonProperty("bio")]
		public string Bio { get; set; }

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>
		/// The id.
		/// </value>
		[JsonProperty("id")]
		public string Id { get; set; }

		/// <summary>
		/// Gets or sets the avatar.
		/// </summary>
		/// <value>
		/// The avatar.
		/// </value>
		[JsonProperty("avatar")]
		public string Avatar { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is an administrator.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is administrator; otherwise, <c>false</c>.
		/// </value>
		[JsonProperty("isAdmin")]
		public bool IsAdmin { get; set; }

		/// <summary>
		/// Gets or sets the locale.
		/// </summary>
		/// <value>
		/// The locale.
		/// </value>
		[JsonProperty("locale")]
		public string Locale { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the newsletter opted in.
		/// </summary>
		/// <value>
		///   <c>true</c> if [newsletter opted in]; otherwise, <c>false</c>.
		/// </value>
		[JsonProperty("newsletterOptedIn")]
		public bool NewsletterOptedIn { get; set; }

		/// <summary>
		/// Gets or sets the email.
		/// </summary>
		/// <value>
		/// The email.
		/// </value>
		[JsonProperty("email")]
		public string Email { get; set; }

		/// <summary>
		/// Gets or sets the email verification state.
		/// </summary>
		/// <value>
		/// The email verification state.
		/// </value>
		[JsonProperty("isEmailVerified")]
		public string IsEmailVerified { get; set; }
	}
}
