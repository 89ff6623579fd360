/*
 * Runs an OAuth2 authorization-code login with a PKCE (S256) challenge inside an embedded WebView2
 * browser, and exposes the token it gets. The constructor builds the control and starts
 * GetAuthorizationAsync, which creates a WebView2 environment and opens the authorize URL. When a
 * navigation starts toward the localhost callback, the code from its query string is POSTed
 * form-encoded to the token endpoint. The first usable response body becomes a DblToken, and the
 * form closes with OK. The verifier, challenge and state are made lazily, once per form, and
 * shared by the authorize and token requests, so the verifier sent matches the challenge already
 * sent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Paratext.Data;

namespace DblUploader
{
	/// <summary>
	/// Class that lets the user log into the Digital Bible Library
	/// in order to use Paratext with it.
	/// </summary>
	public class DblAuthorizationForm : Form
	{
		/// <summary>
		/// authUrlPart and tokenUrlPart are appended to DblConnectionInfo.LoginBaseUrl. callbackUrl
		/// is a prefix of redirectUrl, so the NavigationStarting check catches redirects to
		/// redirectUrl.
		/// </summary>
		private const string authUrlPart = "/oauth2/authorize";
		private const string callbackUrl = "https://localhost:8088/";
		private const string clientIdStaging = "YOUR_STAGING_CLIENT_ID";
		private const string clientIdProduction = "YOUR_PRODUCTION_CLIENT_ID";
		private const string codeChallengeMethod = "S256";
		private const string codeResponseType = "code";
		private const string redirectUrl = "https://localhost:8088/auth/code";
		private const string tokenGrantType = "authorization_code";
		private const string tokenUrlPart = "/oauth2/token";

		DblToken tokenResponse;
		private CoreWebView2CreationProperties _creationProperties;
		private IContainer components;
		private Microsoft.Web.WebView2.WinForms.WebView2 webView2Control;
		private TableLayoutPanel tableLayoutPanel1;
#pragma warning disable 414
		/// <summary>
		/// An empty string means "not generated yet". The lazy properties below fill these fields
		/// on first read and keep them for the form's lifetime.
		/// </summary>
		private string codeVerifier = "";
		private string codeChallenge = "";
		private string state = "";

		/// <summary>
		/// Initializes a new instance of the <see cref="DblAuthorizationForm"/> class.
		/// </summary>
		public DblAuthorizationForm()
		{
			InitializeComponent();
			webView2Control.CreationProperties = CreationProperties;
			LoadBrowser();
		}

		private string CallbackUrl
		{
			get
			{
				return callbackUrl;
			}
		}

		private string ClientId
		{
			get
			{
				// Production gets its own client id. SandBox, Experimental and Standby share the
				// staging id, and any other value throws.
				switch (InternetAccess.SelectedServers)
				{
					case ServerType.Production:
						return clientIdProduction;
					case ServerType.SandBox:
					case ServerType.Experimental:
					case ServerType.Standby:
						return clientIdStaging;
					default:
						throw new ApplicationException("Undefined server type in InternetAccess settings");
				}
			}
		}

		private string CodeChallenge
		{
			get
			{
				// The first read generates the challenge, which reads CodeVerifier, so the
				// verifier is fixed at the same moment.
				if (codeChallenge == string.Empty)
				{
					codeChallenge = GenerateCodeChallenge();
				}
				return codeChallenge;
			}
		}

		private string CodeChallengeMethod
		{
			get
			{
				return codeChallengeMethod;
			}
		}

		/// <summary>
		/// Describes how the WebView control should be instantiated.
		/// </summary>
		public CoreWebView2CreationProperties CreationProperties
		{
			get
			{
				if (_creationProperties == null)
				{
					_creationProperties = new CoreWebView2CreationProperties();
				}
				return _creationProperties;
			}
			set
			{
				_creationProperties = value;
			}
		}

		private string CodeResponseType
		{
			get
			{
				return codeResponseType;
			}
		}

		private string CodeVerifier
		{
			get
			{
				if (codeVerifier == string.Empty)
				{
					codeVerifier = GenerateCodeVerifier();
				}
				return codeVerifier;
			}
		}

		private string RedirectUrl
		{
			get
			{
				return redirectUrl;
			}
		}

		private string State
		{
			get
			{
				if (state == string.Empty)
				{
					// A GUID made once per form, so the authorize and token requests carry the
					// same state value.
					state = Guid.NewGuid().ToString();
				}
				return state;
			}
		}

		private string TokenGrantType
		{
			get
			{
				return tokenGrantType;
			}
		}

		/// <summary>
		/// Gets the token response.
		/// </summary>
		/// <value>
		/// The token response.
		/// </value>
		public DblToken TokenResponse
		{
			get
			{
				return tokenResponse;
			}
		}

		private void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
		{
			// After a token has been captured, later responses are ignored, so only the first body
			// that yields a token is kept.
			if (e.Response == null || tokenResponse != null)
			{
				// Some messages have a null response, ignore those.
				return;
			}
			// The status is copied before the asynchronous read, so the continuation below can
			// check it.
			int statusCode = e.Response.StatusCode;
			var responseTask = e.Response.GetContentAsync();
			var awaiter = responseTask.GetAwaiter();
			// The continuation runs once the content stream is ready. It either closes the dialog
			// with OK or shows the error page.
			awaiter.OnCompleted(() =>
				{
					string text = null;
					try
					{
						Stream contents = awaiter.GetResult();

						using (TextReader reader = new StreamReader(contents))
						{
							text = reader.ReadToEnd();
							// A non-JSON body throws and is only logged, which leaves
							// tokenResponse null so the next response is tried. An empty body
							// deserializes to null and shows the error page, as does a JSON body
							// sent with a non-success status.
							tokenResponse = JsonConvert.DeserializeObject<DblToken>(text);
							// Example: a 401 reply with a JSON error body still deserializes to a
							// DblToken, but this range check discards it.
							if (statusCode < 200 || statusCode > 299)
							{
								tokenResponse = null;
							}
						}

						if (tokenResponse == null)
						{
							RedirectToError("");
						}
						else
						{
							// DblClient.CreateToken reads TokenResponse only when ShowDialog
							// returns OK.
							DialogResult = DialogResult.OK;
							Close();
						}
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.TraceWarning("Error when getting token from DBL in DBL Uploader: " + ex.Message + ".\nResponse content: " + (tokenResponse != null ? "<token omitted>" : (text ?? "<null>")));
					}
				});
		}

		private void LoadBrowser()
		{
			// Starts setup without waiting, so the constructor returns while the environment is
			// created and the login page loads.
			GetAuthorizationAsync().ConfigureAwait(false);
		}

		private async System.Threading.Tasks.Task GetAuthorizationAsync()
		{
			string authorize;
			try
			{
				// The WebView2 user data folder is the system temp directory.
				CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, Path.GetTempPath(), null);

				// It is important to call EnsureCoreWebView2Async right after CoreWebView2CreationProperties are setup correctly.
				await webView2Control.EnsureCoreWebView2Async(environment);
			}
			catch (WebView2RuntimeNotFoundException)
			{

				// Abort rather than OK tells the caller that no token was obtained.
				PtxUtils.Progress.ProgressUtils.InvokeLaterOnUIThread(delegate
				{
					DialogResult = DialogResult.Abort;
					Close();
				});
				return;
			}

			authorize = DblConnectionInfo.LoginBaseUrl + authUrlPart + GetAuthorizationParameters();

			// The handler is attached after the control is ready and before navigating, so the
			// callback redirect cannot start before it is listening.
			webView2Control.NavigationStarting += webView2Control_NavigationStarting;
			webView2Control.CoreWebView2.Navigate(authorize);
		}

#pragma warning restore 414
		private void webView2Control_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
		{
			// Every navigation outside the callback prefix passes through untouched, including all
			// login pages.
			if (!e.Uri.StartsWith(CallbackUrl, StringComparison.Ordinal))
			{
				return;
			}
			var responseUri = new Uri(e.Uri);
			// Reads the "code" query parameter, the authorization code returned by the login
			// server.
			var code = HttpUtility.ParseQueryString(responseUri.Query).Get(codeResponseType);
			byte[] postParmBytes = Encoding.ASCII.GetBytes(GetTokenParameters(code));

			// CreateWebResourceRequest takes the request body as a stream.
			MemoryStream ms = new MemoryStream();
			ms.Write(postParmBytes, 0, postParmBytes.Length);

			var resourceRequest = webView2Control.CoreWebView2.Environment.CreateWebResourceRequest(
				DblConnectionInfo.LoginBaseUrl + tokenUrlPart,
				"POST", // Request methods can be things like "GET", "OPTIONS", etc.
				ms,
				"Content-Type: application/x-www-form-urlencoded");

			// The response listener is attached only after the callback is reached, so responses
			// to the login pages never reach the token parser.
			webView2Control.CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;

			webView2Control.CoreWebView2.NavigateWithWebResourceRequest(resourceRequest); // Navigate to the web resource request.
		}

		/// <summary>
		/// Replaces the page with generated HTML. With an empty message, as passed from the token
		/// handler, only the heading appears.
		/// </summary>
		private void RedirectToError(string message)
		{
			var error = new StringBuilder();
			error.Append("<html>");
			error.Append("<head/>");
			error.Append("<body>");
			error.Append("<h1>There was an error logging into the Digital Bible Library</h1>");
			if (!string.IsNullOrEmpty(message))
			{
				error.Append("<h4>Error Details:</h4>");
				error.Append(message);
			}
			error.Append("</body>");
			error.Append("</html>");
			webView2Control.NavigateToString(error.ToString());
		}

		/// <summary>
		/// The state and challenge are GUID and base64url text, which need no escaping in a query
		/// string.
		/// </summary>
		private string GetAuthorizationParameters()
		{
			var builder = new StringBuilder();
			builder.Append("?response_type=" + CodeResponseType);
			builder.Append("&client_id=" + ClientId);
			builder.Append("&redirect_uri=" + RedirectUrl);
			builder.Append("&state=" + State);
			builder.Append("&code_challenge=" + CodeChallenge);
			builder.Append("&code_challenge_method=" + CodeChallengeMethod);

			return builder.ToString();
		}

		/// <summary>
		/// Sends the verifier whose SHA-256 hash went out as code_challenge, letting the server tie
		/// the code to this client.
		/// </summary>
		private string GetTokenParameters(string code)
		{
			var builder = new StringBuilder();
			builder.Append("grant_type=" + TokenGrantType);
			builder.Append("&client_id=" + ClientId);
			builder.Append("&redirect_uri=" + RedirectUrl);
			builder.Append("&state=" + State);
			builder.Append("&code=" + code);
			builder.Append("&code_verifier=" + CodeVerifier);

			return builder.ToString();
		}

		/// <summary>
		/// Generates the code verifier.
		/// </summary>
		/// <returns>The code verifier.</returns>
		public string GenerateCodeVerifier()
		{
			// 64 random bytes encode to 88 base64 characters ending in "==". Trimming the padding
			// leaves 86 characters.
			byte[] buffer = new byte[64];
			using (var cryptoRNG = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				cryptoRNG.GetBytes(buffer);
			}

			// Converts standard base64 to base64url: drops '=' padding and replaces '+' with '-'
			// and '/' with '_'.
			return Convert.ToBase64String(buffer)
					.TrimEnd('=')
					.Replace('+', '-')
					.Replace('/', '_');
		}

		/// <summary>
		/// Generates the code challenge.
		/// </summary>
		/// <returns>The code challenge.</returns>
		public string GenerateCodeChallenge()
		{
			// The 32-byte hash encodes to 44 base64 characters with one '='. The same base64url
			// conversion leaves 43.
			using (System.Security.Cryptography.SHA256 sha256Hash = System.Security.Cryptography.SHA256.Create())
			{
				byte[] bytes = sha256Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(CodeVerifier));

				return Convert.ToBase64String(bytes)
				.TrimEnd('=')
				.Replace('+', '-')
				.Replace('/', '_');
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out a one-cell table filling a fixed-size dialog, with the WebView2 docked to fill
		/// it. CreationProperties is nulled here, and the constructor sets it afterwards.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DblAuthorizationForm));
			this.webView2Control = new Microsoft.Web.WebView2.WinForms.WebView2();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			((ISupportInitialize)(this.webView2Control)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// webView2Control
			// 
			this.webView2Control.AllowExternalDrop = true;
			this.webView2Control.CreationProperties = null;
			this.webView2Control.DefaultBackgroundColor = Color.Transparent;
			this.webView2Control.Dock = DockStyle.Fill;
			this.webView2Control.Location = new Point(3, 3);
			this.webView2Control.Name = "webView2Control";
			this.webView2Control.Size = new Size(482, 453);
			this.webView2Control.TabIndex = 0;
			this.webView2Control.ZoomFactor = 1D;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15F));
			this.tableLayoutPanel1.Controls.Add(this.webView2Control, 0, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(482, 453);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// DblAuthorizationForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(482, 453);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DblAuthorizationForm";
			this.Text = "Login to The Digital Bible Library";
			((ISupportInitialize)(this.webView2Control)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
