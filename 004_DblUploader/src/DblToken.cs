using Newtonsoft.Json;
using System;

namespace DblUploader
{
	/// <summary>
	/// A token that allows Paratext to access the DBL account.
	/// </summary>
	public sealed class DblToken
	{
		private int expiresIn;

		/// <summary>
		/// Gets or sets the token identifier.
		/// </summary>
		/// <value>
		/// The token identifier.
		/// </value>
		[JsonProperty("id_token")]
		public string TokenId { get; set; }

		/// <summary>
		/// Gets or sets the access token.
		/// </summary>
		/// <value>
		/// The access token.
		/// </value>
		[JsonProperty("access_token")]
		public string AccessToken { get; set; }

		/// <summary>
		/// Gets or sets the expires in seconds.
		/// Setting the value will also the update the created date.
		/// </summary>
		[JsonProperty("expires_in")]
		public int ExpiresIn
		{
			get
			{
				return expiresIn;
			}

			set
			{
				expiresIn = value;
				// Lifetime is counted from when expires_in is set, normally at deserialization,
				// not from when the server issued the token. For example, expires_in 3600 keeps
				// the token valid for one hour after parsing.
				createdDateTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets the type of the token.
		/// </summary>
		/// <value>
		/// The type of the token.
		/// </value>
		[JsonProperty("token_type")]
		public string TokenType { get; set; }

		/// <summary>
		/// Gets the valid state.
		/// </summary>
		public bool IsValid
		{
			get
			{
				var expirationDateTime = createdDateTime + TimeSpan.FromSeconds(ExpiresIn);
				var nowDateTime = DateTime.Now;
				var isValid = nowDateTime < expirationDateTime;
				return isValid;
			}
		}

		/// <summary>
		/// With no expires_in, this stays MinValue and ExpiresIn stays 0, so IsValid is false.
		/// </summary>
		private DateTime createdDateTime = DateTime.MinValue;
	}
}
