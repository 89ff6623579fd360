/*
 * Loads one application's help topics from a SQL Server database into an in-memory list, and
 * writes topic inserts, updates and map deletions back while keeping that list and a derived
 * keyword list in step. Every database call opens its own connection, built from the decoded
 * password held in ConStrPass. When no password is set, reading DataSet first shows the password
 * dialog. TryConnectionPassword decodes a typed attempt and loads the topics, retrying a failed
 * connection up to three times. Writes stamp the topic, run the SQL and patch the cached list
 * through a callback while the connection is open, then recompute keywords and raise the change
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Users;
using Paratext.SubsystemInterfaces;
using System.Data.SqlClient;
using HelpSystem;
using HelpSystem.Internal;
using PtxUtils.Extensions;
using PtxUtils;

namespace HelpEditor
{
	/// ------------------------------------------------------------------------------------
	/// <summary>
	/// Help manager for the help editor which retrieves help topics and IDs from a SQL
	/// database, allows to modify and add new help topics and IDs and save them back to
	/// the database.
	/// </summary>
	/// ------------------------------------------------------------------------------------
	internal class EditorHelpManager : HelpManagerBase
	{
		/// <summary>
		/// TranslationLink, CreatedBy and CreatedOn are left out of the SET list, so an update
		/// keeps their stored values even though RunHelpItemsCommand passes a TranslationLink
		/// parameter.
		/// </summary>
		private const string updateCommandStr = "UPDATE BaseHelpItems SET " +
			"Question=@Question, Answer=@Answer, Tags=@Tags, Keywords=@Keywords, " +
			"ModifiedBy=@ModifiedBy, ModifiedOn=@ModifiedOn, " +
			"Dialogs=@Dialogs, Component=@Component, AltSearchTerms=@AltSearchTerms, " +
			"YouTrackCases=@YouTrackCases, " +
			"TopicType=@TopicType, TopicStatus=@TopicStatus, TopicPriority=@TopicPriority " +
			"WHERE Id=@Id";

		/// <summary>
		/// Needs CreatedBy and CreatedOn on top of the shared parameters; RunInsertCommand supplies
		/// those two as extra parameters.
		/// </summary>
		private const string insertCommandStr = "INSERT INTO BaseHelpItems " +
			"(Id, Question, Answer, TranslationLink, Tags, Keywords, ModifiedBy, ModifiedOn, " +
			"Dialogs, Component, AltSearchTerms, YouTrackCases, TopicType, TopicStatus, TopicPriority, CreatedBy, CreatedOn) VALUES " +
			"(@Id, @Question, @Answer, @TranslationLink, @Tags, @Keywords, @ModifiedBy, @ModifiedOn, " +
			"@Dialogs, @Component, @AltSearchTerms, @YouTrackCases, @TopicType, @TopicStatus, @TopicPriority, @CreatedBy, @CreatedOn)";

		/// <summary>
		/// Removes only this application's link to a topic; the BaseHelpItems row itself is not
		/// deleted by this command.
		/// </summary>
		private const string deleteMapCommandStr = "DELETE FROM BaseHelpItemsMap WHERE Id=@Id AND Application=@Application";
		/// <summary>
		/// Cached topics. Null means not loaded yet, and ReadHelpItems fills it only while it is
		/// null. Insert, update and delete patch it in place rather than reloading it.
		/// </summary>
		private List<HelpDataItem> helpItems;
		/// <summary>
		/// Lazily built keyword cache, recomputed from the cached topics after every write.
		/// </summary>
		private List<string> keywords;

		private const string providedPassKey = "<provided-pass-key>";

		/// <summary>
		///  The password used in the connection string to the help database. Setting the
		///  property decrypts the given Base64 encoded value.
		/// </summary>
		private string conStrPass;
		private string ConStrPass
		{
			get { return conStrPass; }
			// Null clears the password, as a failed attempt does. GetConnectionPasswordFromUser
			// treats null or empty as no password, so the next DataSet read prompts again.
			set { conStrPass = value == null ? null : StringUtils.DecryptStringFromBase64("", value); }
		}

		/// <summary>
		/// Total tries ReadHelpItems makes before rethrowing a SqlException: attempts 1 and 2 log
		/// and retry, and attempt 3 logs and throws.
		/// </summary>
		private const int maxConnectionAttempts = 3;

		/// <summary>
		/// Built anew on each access, so a password set or cleared through ConStrPass takes effect
		/// on the next connection. Connect Timeout is in seconds, so opening a connection may wait
		/// up to 600 seconds.
		/// </summary>
		private string connectionString
		{
			get
			{
				return "Data Source=docs-sql.example;" +
					"Initial Catalog=\"ParatextHelp\";User Id=docs_editor;" +
					$"Password={ConStrPass};Connect Timeout=600";
			}
		}

		/// <summary>
		/// Raised with the affected topic after each insert, update or map delete, once the keyword
		/// list has been recomputed.
		/// </summary>
		public event Action<IHelpItem> HelpItemChanged;
		public event Action<List<string>> HelpKeywordsChanged;

		public List<string> HelpKeywords
		{
			get
			{
				// The first read goes through DataSet, so it can show the password dialog and load
				// the topics.
				if (keywords == null)
				{
					keywords = GetHelpKeywords();
				}

				return keywords;
			}
			private set
			{
				// Private setter used after writes. Each assignment raises HelpKeywordsChanged
				// with the new list, even when its contents are unchanged.
				keywords = value;
				HelpKeywordsChanged?.Invoke(value);
			}
		}

		/// <summary>
		/// Gets the help items' data set.
		/// </summary>
		public override List<HelpDataItem> DataSet
		{
			get
			{
				// Runs on every access. It returns at once when a password is set and otherwise
				// shows the password dialog; its result is ignored, so the load below is attempted
				// either way.
				GetConnectionPasswordFromUser(null);
				if (helpItems == null)
					ReadHelpItems();

				return helpItems;
			}
		}

		/// <summary>
		/// Calls a filter function that will return a sub-set of the current loaded help data set.
		/// </summary>
		public IEnumerable<IHelpItem> FindTopics(Func<HelpDataItem, bool> filter = null)
		{
			var dataSet = DataSet;
			// With no filter, returns the cached list itself, so callers see later changes made
			// through the write methods.
			return filter == null ? dataSet : dataSet.Where(filter);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="EditorHelpManager"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public EditorHelpManager(string application = null)
			: base(application ?? ((HelpManagerBase)HelpSystemAccess.HelpManagerInternal).Application)
		{
		}

		/// <summary>
		/// Decodes helpPass with the pass key, and the result then goes through the ConStrPass
		/// setter, which decodes it a second time. A null or empty helpPass leaves the password
		/// unset, so DataSet will prompt.
		/// </summary>
		public EditorHelpManager(string application = null, string helpPass = null)
			: this(application)
		{
			if (!string.IsNullOrEmpty(helpPass))
				ConStrPass = StringUtils.DecryptStringFromBase64(helpPass, providedPassKey);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Inserts a topic.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public void InsertTopic(HelpDataItem topic)
		{
			// Validation throws on the first problem instead of returning false, so a bad topic
			// never reaches the database.
			if (!VerifyHelpItemProperties(topic))
				throw new InvalidOperationException("Attempt to save topic with invalid data. UI should have caught this.");

			// The BaseHelpItems row is written first. The callback then adds the BaseHelpItemsMap
			// row linking the topic to this application on the same open connection, and the topic
			// is appended to the cache only after both writes succeed.
			RunInsertCommand(topic, writeConn =>
			{
				var cmd = new SqlCommand("INSERT INTO BaseHelpItemsMap " +
					"(Id, TranslationLink, Application) VALUES " +
					"(@Id, @TranslationLink, @Application)", writeConn);

				cmd.Parameters.Add(new SqlParameter("Id", topic.Id));
				cmd.Parameters.Add(new SqlParameter("TranslationLink", topic.TranslationLink));
				cmd.Parameters.Add(new SqlParameter("Application", Application));
				cmd.ExecuteNonQuery();

				DataSet.Add(topic);
			});
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Updates a topic.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public void UpdateTopic(HelpDataItem topic)
		{
			if (!VerifyHelpItemProperties(topic))
				throw new InvalidOperationException("Attempt to save topic with invalid data. UI should have caught this.");

			// After the row is updated, every cached item with the same Id is removed and the new
			// object is appended, so the topic moves to the end of the list.
			RunUpdateCommand(topic, writeConn =>
			{
				var dataSet = DataSet;
				dataSet.RemoveAll(hi => hi.Id == topic.Id);
				dataSet.Add(topic);
			});
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Replaces the languages of the ones accepted by this user in the CrowdIn Helps Project.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public void ReplaceLanguagesAccepted(IEnumerable<string> acceptedLanguages)
		{
			using (var writeConn = new SqlConnection(connectionString))
			{
				writeConn.Open();
				// Replaces all of this application's rows. An empty sequence leaves none, and a
				// language listed twice gets two rows, each with its own new GUID Id.
				var delCmd = new SqlCommand("DELETE FROM HelpCrowdInStatus WHERE Application=@Application", writeConn);
				delCmd.Parameters.Add(new SqlParameter("Application", Application));
				delCmd.ExecuteNonQuery();
				foreach (var language in acceptedLanguages)
				{
					var cmd = new SqlCommand("INSERT INTO HelpCrowdInStatus " +
						"(Id, Application, LanguageCode) VALUES " +
						"(@Id, @Application, @LanguageCode)", writeConn);
					cmd.Parameters.Add(new SqlParameter("Id", Guid.NewGuid().ToString()));
					cmd.Parameters.Add(new SqlParameter("Application", Application));
					cmd.Parameters.Add(new SqlParameter("LanguageCode", language));
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the list of application languages that has previously been accepted by
		/// the user in the CrowdIn help project.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public IEnumerable<string> GetLanguagesAcceptedPreviously()
		{
			// The list is filled completely inside the using block, so the connection is closed
			// before callers enumerate the result.
			var list = new List<string>();
			using (var writeConn = new SqlConnection(connectionString))
			{
				writeConn.Open();

				var readCmd = new SqlCommand("SELECT LanguageCode FROM HelpCrowdInStatus WHERE Application=@Application", writeConn);
				readCmd.Parameters.Add(new SqlParameter("Application", Application));
				using (var reader = readCmd.ExecuteReader())
				{
					while (reader.Read())
					{
						list.Add(reader.GetString(0));
					}
				}
			}

			return list;
		}


		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Deletes a topic.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public void DeleteTopic(HelpDataItem topic)
		{
			// Deletes only the application's map row, then drops every cached item with the
			// topic's Id. No validation runs for deletes.
			RunDeleteMapCommand(deleteMapCommandStr, topic, writeConn => DataSet.RemoveAll(hi => hi.Id == topic.Id));
		}

		/// ------------------------------------------------------------------------------------
		public HelpEditorPasswordResult TryConnectionPassword(string passwordAttempt, Action onSuccess = null)
		{
			// Empty input returns without touching ConStrPass.
			if (string.IsNullOrEmpty(passwordAttempt))
				return HelpEditorPasswordResult.PasswordEmpty;
			try
			{
				// The setter decodes the attempt, which can throw CryptographicException before
				// any connection is tried.
				ConStrPass = passwordAttempt;
				// If topics are already cached, this only checks that a connection opens, and
				// onSuccess is not invoked.
				ReadHelpItems(onSuccess);
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				// Clearing the password keeps a failed attempt from being used by later calls.
				ConStrPass = null;
				return HelpEditorPasswordResult.DecryptionFailed;
			}
			catch (SqlException e)
			{
				ConStrPass = null;
				// Classifies the failure by SQL Server's message text. Any other SqlException,
				// after ReadHelpItems' three tries, maps to OtherSqlException; exceptions of other
				// types propagate.
				if (e.Message.Contains("Login failed for user"))
					return HelpEditorPasswordResult.PasswordIncorrect;
				else if (e.Message.Contains("The server was not found or was not accessible."))
					return HelpEditorPasswordResult.ServerTimeOut;
				else
					return HelpEditorPasswordResult.OtherSqlException;
			}
			return HelpEditorPasswordResult.Success;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the password for connecting to the database.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public bool GetConnectionPasswordFromUser(Form callingForm)
		{
			// A password is already set when the user was asked before or one was supplied to the
			// constructor.
			if (!string.IsNullOrEmpty(ConStrPass))
				return true;

			var dlgResult = false;

			using (var dlg = new HelpEditorPasswordForm(this))
			{
				// If the dialog's DialogResult is already OK right after construction, the
				// short-circuit skips ShowDialog. Otherwise the result is whether the user closes
				// the dialog with OK.
				dlgResult = dlg.DialogResult == DialogResult.OK ||
					dlg.ShowDialog(callingForm) == DialogResult.OK;
			}

			return dlgResult;
		}

		/// ------------------------------------------------------------------------------------
		private bool VerifyHelpItemProperties(IHelpItem topic)
		{
			// Checks run in this order and the first failure throws, so the method never returns
			// false.
			if (string.IsNullOrEmpty(topic.Id))
				throw new InvalidOperationException("Topic is missing an ID");

			if (string.IsNullOrEmpty(topic.TranslationLink))
				throw new InvalidOperationException("Topic is missing a translation link ID");

			if (string.IsNullOrEmpty(topic.Language))
				throw new InvalidOperationException("Topic is missing a language");

			if (string.IsNullOrEmpty(topic.Question))
				throw new InvalidOperationException("Topic is missing a question");

			// A different topic whose question matches after NormalizeSpaces, compared ordinally
			// and ignoring case, is rejected. For example, "Print a book" against a stored "PRINT
			// A BOOK" under another Id throws, while the topic's own stored copy is skipped so
			// updates pass. Reading DataSet here can trigger a load.
			if (DataSet.Any(hi =>
				hi.Id != topic.Id && string.Equals(
				StringUtils.NormalizeSpaces(hi.Question),
				StringUtils.NormalizeSpaces(topic.Question),
				StringComparison.OrdinalIgnoreCase)))
			{
				throw new InvalidOperationException("Topic has a duplicate question");
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		private List<HelpDataItem> ReadHelpItemsFromConnection(SqlConnection writeConn)
		{
			// Preallocates room for 1000 items; the list grows past that as needed.
			var helpItems = new List<HelpDataItem>(1000);

			var readCmd = new SqlCommand("SELECT Id, Question, Answer, Tags, " +
				"Keywords, TranslationLink, CreatedBy, CreatedOn, ModifiedBy, " +
				"ModifiedOn, Dialogs, Component, AltSearchTerms, YouTrackCases, TopicType, TopicStatus, TopicPriority " +
				"FROM ApplicationHelpItems WHERE Application=@Application",
				writeConn);
			// Filters by this manager's Application, so only its topics are loaded.
			readCmd.Parameters.Add(new SqlParameter("Application", Application));

			try
			{
				using (var reader = readCmd.ExecuteReader())
				{
					while (reader.Read())
					{
						// Ordinals follow the SELECT order, not the constructor order:
						// TranslationLink is column 5 but is the fourth argument. Id and
						// TranslationLink are read with reader.GetString directly, and the rest go
						// through HelpDataItemUtils.
						helpItems.Add(new HelpDataItem(reader.GetString(0), // ID
							HelpDataItemUtils.GetString(reader, 1),  // Question
							HelpDataItemUtils.GetString(reader, 2),  // Answer
							reader.GetString(5),  // TranslationLink
							HelpDataItemUtils.GetString(reader, 3),  // Tags
							HelpDataItemUtils.GetString(reader, 4),  // Keywords
							HelpDataItemUtils.GetString(reader, 6),  // CreatedBy
							HelpDataItemUtils.GetDateTime(reader, 7),  // CreatedOn
							HelpDataItemUtils.GetString(reader, 8),  // ModifiedBy
							HelpDataItemUtils.GetDateTime(reader, 9),  // ModifiedOn
							HelpDataItemUtils.GetString(reader, 10),  // Dialogs
							HelpDataItemUtils.GetString(reader, 11),  // Component
							HelpDataItemUtils.GetString(reader, 12),  // AltSearchTerms
							HelpDataItemUtils.GetString(reader, 13),  // YouTrackCases
							HelpDataItemUtils.GetString(reader, 14),  // TopicType
							HelpDataItemUtils.GetString(reader, 15),  // TopicStatus
							HelpDataItemUtils.GetString(reader, 16))); // TopicPriority
					}
				}
			}
			catch (Exception)
			{
				// Rethrows with the original stack trace; nothing is handled here.
				throw;
			}

			return helpItems;
		}

		private void ReadHelpItems(Action onSuccess = null)
		{
			// Only a SqlException is retried; any other exception leaves the loop at once. The
			// break below ends the loop after the first good attempt.
			for (int attempt = 1; attempt <= maxConnectionAttempts; attempt++)
			{
				try
				{
					using (var writeConn = new SqlConnection(connectionString))
					{
						writeConn.Open();

						// The connection is opened even when items are cached, so a call then only
						// tests connectivity.
						if (helpItems == null)
						{
							// At this point the connection is good. Execute the callback.
							onSuccess?.Invoke();

							// Read the help information.
							helpItems = ReadHelpItemsFromConnection(writeConn);
						}
					}
				}
				catch (SqlException ex)
				{
					// With three attempts, the messages for attempts 1 and 2 end in " Retrying"
					// and the message for attempt 3 ends in " Throwing the exception".
					var message = $"Unable to connect to the database server on attempt {attempt}!" +
						$"{(attempt < maxConnectionAttempts ? " Retrying" : " Throwing the exception")}";
					System.Diagnostics.Trace.TraceError(message);
					System.Diagnostics.Trace.TraceError(ex.ToString());
					Console.Error.WriteLine(message);
					Console.Error.WriteLine(ex.ToString());

					if (attempt < maxConnectionAttempts)
						continue;

					throw;
				}

				// Once we get here, everything has succeeded.
				break;
			}
		}

		/// ------------------------------------------------------------------------------------
		private List<string> GetHelpKeywords()
		{
			// Splits every topic's keywords and removes exact duplicates, which is case-sensitive,
			// so "Print" and "print" both stay. Blank entries are then dropped.
			return DataSet.
				SelectMany(helpItem => SplitKeywords(helpItem.Keywords, false)).
				Distinct().
				Where(keyword => !string.IsNullOrWhiteSpace(keyword)).
				ToList();
		}

		/// ------------------------------------------------------------------------------------
		private void RunInsertCommand(HelpDataItem topic, Action<SqlConnection> postProcessCommand)
		{
			RunHelpItemsCommand(insertCommandStr, topic, postProcessCommand,
				new SqlParameter("CreatedBy", topic.CreatedBy),
				new SqlParameter("CreatedOn", topic.CreatedOn));
		}

		/// ------------------------------------------------------------------------------------
		private void RunUpdateCommand(HelpDataItem topic, Action<SqlConnection> postProcessCommand)
		{
			RunHelpItemsCommand(updateCommandStr, topic, postProcessCommand);
		}

		/// ------------------------------------------------------------------------------------
		private void RunHelpItemsCommand(string command, HelpDataItem topic, Action<SqlConnection> postProcessCommand,
			params SqlParameter[] extraQueryParameters)
		{
			// Stamps the passed object itself, so the caller's topic and the cached copy both
			// carry the current user and local time.
			topic.ModifiedBy = RegistrationInfo.DefaultUser.Name;
			topic.ModifiedOn = DateTime.Now;

			using (var writeConn = new SqlConnection(connectionString))
			{
				writeConn.Open();

				var cmd = new SqlCommand(command, writeConn);
				cmd.Parameters.Add(new SqlParameter("Id", topic.Id));
				cmd.Parameters.Add(new SqlParameter("Question", topic.Question));
				cmd.Parameters.Add(new SqlParameter("Answer", topic.Answer));
				cmd.Parameters.Add(new SqlParameter("TranslationLink", topic.TranslationLink));
				cmd.Parameters.Add(new SqlParameter("Tags", topic.Tags));
				cmd.Parameters.Add(new SqlParameter("Keywords", topic.Keywords));
				cmd.Parameters.Add(new SqlParameter("ModifiedBy", topic.ModifiedBy));
				cmd.Parameters.Add(new SqlParameter("ModifiedOn", topic.ModifiedOn));
				cmd.Parameters.Add(new SqlParameter("Dialogs", topic.Dialogs));
				cmd.Parameters.Add(new SqlParameter("Component", topic.Component));
				cmd.Parameters.Add(new SqlParameter("AltSearchTerms", topic.AltSearchTerms));
				cmd.Parameters.Add(new SqlParameter("YouTrackCases", topic.YouTrackCases));
				// Enums are stored by their names.
				cmd.Parameters.Add(new SqlParameter("TopicType", topic.Type.ToString()));
				cmd.Parameters.Add(new SqlParameter("TopicStatus", topic.Status.ToString()));
				cmd.Parameters.Add(new SqlParameter("TopicPriority", topic.Priority.ToString()));

				// Only inserts pass extra parameters (CreatedBy, CreatedOn); updates pass none.
				if (extraQueryParameters.Length > 0)
					cmd.Parameters.AddRange(extraQueryParameters);

				cmd.ExecuteNonQuery();

				// Runs while the connection is still open and before keywords are recomputed, so
				// the cache already holds the change when the events fire.
				postProcessCommand?.Invoke(writeConn);
			}

			// The setter raises HelpKeywordsChanged before HelpItemChanged is raised below.
			HelpKeywords = GetHelpKeywords();

			HelpItemChanged?.Invoke(topic);
		}

		/// ------------------------------------------------------------------------------------
		private void RunDeleteMapCommand(string command, HelpDataItem topic, Action<SqlConnection> postProcessCommand)
		{
			using (var writeConn = new SqlConnection(connectionString))
			{
				writeConn.Open();

				// deleteMapCommandStr has no format placeholders, so Format returns it unchanged
				// and the values go in as parameters.
				command = string.Format(command, topic.Id);
				var cmd = new SqlCommand(command, writeConn);
				cmd.Parameters.Add(new SqlParameter("Id", topic.Id));
				cmd.Parameters.Add(new SqlParameter("Application", Application));
				cmd.ExecuteNonQuery();

				postProcessCommand?.Invoke(writeConn);
			}

			// Same order as in RunHelpItemsCommand: the keyword event is raised first, then the
			// item event.
			HelpKeywords = GetHelpKeywords();

			HelpItemChanged?.Invoke(topic);
		}
	}
}
