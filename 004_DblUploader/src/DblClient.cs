using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Paratext.Data;
using Paratext.Data.RegistryServerAccess;
using System.Security.Authentication;
using System.Windows.Forms;

namespace DblUploader
{
	/// <summary>
	/// Client class for using the Digital Bible Library API.
	/// </summary>
	public class DblClient
	{
		/// <summary>
		/// May be null or expired. CreateToken replaces it only when the login dialog returns OK.
		/// </summary>
		DblToken token;

		/// <summary>
		/// Create a client.
		/// </summary>
		/// <param name="token">The cached token if calling again.</param>
		public DblClient(DblToken token)
		{
			this.token = token;
		}

		/// <summary>
		/// Gets the JWT token value.
		/// </summary>
		/// <value>
		/// A value trusted between DBL and Paratext.
		/// This is currently the same as the Id Token value sent after login.
		/// </value>
		public string JWTToken
		{
			get
			{
				// Throws if no token was passed in and CreateToken has not yet succeeded.
				return token.TokenId;
			}
		}

		/// <summary>
		/// Creates a token.
		/// </summary>
		public void CreateToken()
		{
			// Shows a modal login dialog, so this must run on the UI thread. If the dialog is
			// cancelled or aborted, the old token is kept.
			if (token == null || !token.IsValid)
			{
				// This doesn't appear to be either valid or working, so get a new one.
				var authorizationForm = new DblAuthorizationForm();
				if (authorizationForm.ShowDialog() == DialogResult.OK)
					token = authorizationForm.TokenResponse;
			}
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <typeparam name="T1">The 1st type parameter.</typeparam>
		/// <param name="endpointAddress">The endpoint address.</param>
		/// <returns>The data.</returns>
		public T1 GetData<T1>(string endpointAddress)
		{
			var client = CreateRestClient();
			var result = client.Get(endpointAddress);
			return JsonConvert.DeserializeObject<T1>(result);
		}

		/// <summary>
		/// Gets the JSON.
		/// </summary>
		/// <param name="endpointAddress">The endpoint address.</param>
		/// <returns>The JSON object.</returns>
		public JObject GetJson(string endpointAddress)
		{
			var client = CreateRestClient();
			var result = client.Get(endpointAddress);
			return ParseResult(result);
		}

		/// <summary>
		/// Posts the json request.
		/// </summary>
		/// <param name="endpointAddress">The endpoint address.</param>
		/// <param name="requestBody">The request body, formatted as JSON..</param>
		/// <returns>The result.</returns>
		public JObject PostJsonRequest(string endpointAddress, string requestBody)
		{
			var client = CreateRestClient();
			var result = client.PostJsonFormData(new RESTClient.CgiCallOptions(), endpointAddress, requestBody);
			return ParseResult(result);
		}

		/// <summary>
		/// Patches the specified endpoint address.
		/// </summary>
		/// <param name="endpointAddress">The endpoint address.</param>
		/// <param name="patchData">The URL encoded string to be sent. Defaults to empty.</param>
		/// <returns>The result.</returns>
		public JObject PatchJsonRequest(string endpointAddress, string patchData = "")
		{
			var client = CreateRestClient();
			var result = client.PatchJsonFormData(new RESTClient.CgiCallOptions(), endpointAddress, patchData);
			return ParseResult(result);
		}

		private RESTClient CreateRestClient()
		{
			// Every request rechecks the token, so any call can prompt for login again once the
			// token expires.
			CreateToken();
			// If the token is still missing or expired here, the user did not complete login.
			if (token == null || !token.IsValid)
				throw new AuthenticationException("Error authenticating to the DBL");

			// Endpoint paths are relative to RequestsBaseUrl, which ends in "/v1/", so they take
			// no leading slash.
			var client = new RESTClient(DblConnectionInfo.RequestsBaseUrl, ApplicationProduct.DefaultVersion)
			{
				JwtToken = token.TokenId
			};
			return client;
		}

		private JObject ParseResult(string result)
		{
			try
			{
				// JObject.Parse also fails on a JSON array or a null string, so those cases land
				// in the fallback as well.
				return JObject.Parse(result);
			}
			catch
			{
				// Some results do not parse - they just return a string. Put that in a JObject for consistency.
				var returnObject = new JObject();
				// For example, a plain body of OK becomes {"result":"OK"}.
				returnObject["result"] = result;
				return returnObject;
			}
		}
	}
}
