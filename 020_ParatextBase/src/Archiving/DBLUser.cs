/*
 * Holds a DBL account's credentials and uses them to fetch account, role and organization data
 * over REST. CheckLoginNoUIAndSetAuthTokens comes first: it obtains DBLKey and a JWT token, and
 * the later whoami, archivist-role and org requests all send the email plus DBLKey. The whoami
 * record is fetched on first use and cached, and the URLs it holds drive the role and home-org
 * lookups. GetArchivistOrgs turns each archivist role URL into a DBLOrg by fetching that URL on
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Archiving;

namespace Paratext.Base.Archiving
{
    public class DBLUser
    {
        private string orgName;
        /// <summary>
        /// Parsed whoami user record, null until WhoAmIUser is first read or assigned.
        /// </summary>
        private JObject whoAmIUser;

        /// <summary>
        /// E-mail and password for the user, which are the DBL id that we will push and pull the users
        /// publications from.
        /// </summary>
        public string Username;
        public string Password;
        public string DBLKey;
        public string JwtAuthToken;

        /// <summary>
        /// The uid of the user's organization. If not assigned, set to empty string rather than a null value.
        /// </summary>
        public string OrgUid;
        
        /// <summary>
        /// Assigning a null or empty name also resets OrgUid to an empty string; a non-empty name
        /// leaves OrgUid unchanged.
        /// </summary>
        public string OrgName
        {
            get => orgName;
            set
            {
                orgName = value;
                if (string.IsNullOrEmpty(orgName))
                    OrgUid = "";
            }
        }

        /// <summary>
        /// Starts from the credentials stored in the InternetAccess settings, which SaveSettings
        /// writes.
        /// </summary>
        private DBLUser() : this(InternetAccess.DBLEmail, InternetAccess.DBLPassword)
        { }

        public static DBLUser Create()
        {
            return new DBLUser();
        }

        internal static DBLUser Create(string email, string password)
        {
            return new DBLUser(email, password);
        }

        protected DBLUser(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public bool CheckLoginNoUIAndSetAuthTokens(out string message)
        {
            message = "";
            // Missing credentials return false with an empty message, unlike the other failure
            // paths.
            if (String.IsNullOrEmpty(Username) || String.IsNullOrEmpty(Password))
                return false;
            if (InternetAccess.Status == InternetUse.restricted)
            {
                message = Localizer.Str("DBLUser_2",
                    "\"Allow unrestricted Internet use\" has been disabled under 'Paratext > Paratext settings'...");
                return false;
            }
            try
            {
                // get DBL key
                var paratextClient = new RESTClient(InternetAccess.ParatextDBLServer + "api/", Paratext.Data.RegistryServerAccess.ApplicationProduct.DefaultVersion);
                // The user_token call returns the key that every later whoami, role and org
                // request sends as "key".
                DBLKey = paratextClient.Get(new RESTClient.CgiCallOptions { UnsafeTraceField = "password" },
                    "user_token",
                    "email", Username,
                    "password", Password);

                // get JWT auth token
                var authClient = new RESTClient(InternetAccess.DBLApiServer, Paratext.Data.RegistryServerAccess.ApplicationProduct.DefaultVersion);
                // The same credentials are then posted to the DBL API login, whose JSON reply must
                // report status "success".
                string loginJsonResponse = authClient.Post(new RESTClient.CgiCallOptions { UnsafeTraceField = "password" },
                    "auth/login",
                    "email", Username,
                    "password", Password);
                var loginResult = (JObject) JToken.Parse(loginJsonResponse); 

                string loginStatus = loginResult.GetString("status", "");
                if (loginStatus != "success")
                {
                    // On failure the whole JSON reply becomes the message, while DBLKey keeps the
                    // value set by the first request.
                    message = loginResult.ToString();
                    return false;
                }
                JwtAuthToken = loginResult.GetString("auth_token", "");
                // Credentials are saved only after both requests succeed.
                SaveSettings();
            }
            catch (HttpException ex)
            {
                // A 401 reply gives the localized invalid-credentials text, and any other HTTP
                // error passes the server's body through unchanged.
                message = ex.Response.StatusCode == HttpStatusCode.Unauthorized ? Localizer.Str("DBLUser_3", "Invalid email or password") : ex.Body;
                return false;
            }
            catch (CannotConnectException)
            {
                message = Localizer.Str("DBLUser_4", "Unable to connect to server");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Check if the user has archivist roles that enable them to publish materials.
        /// </summary>
        public List<DBLOrg> GetArchivistOrgs()
        {
            JArray archivistRoles = GetUserArchivistRoles();

            // A single null role yields an empty list rather than a partial one. Otherwise each
            // role value is an org URL fetched by GetOrg, so three roles mean one roles request
            // plus three org requests.
            if (archivistRoles.Any() && archivistRoles.All(org => org != null))
            {
                var userArchivistOrgs = archivistRoles.Select(org => GetOrg((string) org));
                return userArchivistOrgs.ToList();
            }

            return new List<DBLOrg>();
        }

        public JArray GetUserArchivistRoles()
        {
            // The client has no base address, so the URL read from the whoami record is used as
            // given.
            var orgClient = new RESTClient("", Paratext.Data.RegistryServerAccess.ApplicationProduct.DefaultVersion);
            var callOptions = new RESTClient.CgiCallOptions { UnsafeTraceField = "key" };
            // Reading WhoAmIUser sends the whoami request the first time; a missing field leaves
            // the URL empty.
            string archivistRolesUrl = WhoAmIUser.GetString("archivist_roles", "");
            string archivistRolesResponse = orgClient.Get(callOptions, archivistRolesUrl,
                "email", Username,
                "key", DBLKey);
            return ParseArchivistRoles(archivistRolesResponse);
        }

        internal static JArray ParseArchivistRoles(string archivistRolesResponse)
        {
            // Only the first entry of "users" is used, and an empty array throws.
            var users = (JArray) JObject.Parse(archivistRolesResponse)["users"];
            var user = (JObject) users[0];
            return user.GetArray("archivist_roles");
        }

        internal JObject WhoAmIUser
        {
            // Fetched on first read and kept, so a session makes one whoami request; the setter
            // lets a record parsed elsewhere, such as by ParseWhoAmI, stand in.
            get => whoAmIUser ?? (whoAmIUser = GetWhoAmIUser());
            set => whoAmIUser = value;
        }

        public string DisplayName => WhoAmIUser.GetString("display_name", "");

        /// <summary>
        /// Each read sends a new org request, because the result is not cached.
        /// </summary>
        public DBLOrg HomeOrg => GetOrg(WhoAmIUser.GetString("home_org", ""));

        private JObject GetWhoAmIUser()
        {
            var callOptions = new RESTClient.CgiCallOptions { UnsafeTraceField = "key" };
            var paratextClient = new RESTClient(InternetAccess.ParatextDBLServer + "api/", Paratext.Data.RegistryServerAccess.ApplicationProduct.DefaultVersion);
            string  whoAmIJson = paratextClient.Get(callOptions, "whoami",
                "email", Username,
                "key", DBLKey);
            return ParseWhoAmI(whoAmIJson);
        }

        internal static JObject ParseWhoAmI(string json)
        {
            var users = (JArray)JObject.Parse(json)["users"];
            var whoAmIUser = (JObject) users[0];
            
            return whoAmIUser;
        }
        
        public DBLOrg GetOrg(string orgUrl)
        {
            var callOptions = new RESTClient.CgiCallOptions { UnsafeTraceField = "key" };
            var orgClient = new RESTClient("", Paratext.Data.RegistryServerAccess.ApplicationProduct.DefaultVersion);
            string orgJsonResponse = orgClient.Get(callOptions, orgUrl,
                "email", Username,
                "key", DBLKey);
            // The reply is parsed by taking the first entry of its "orgs" array.
            return DBLOrgServices.CreateDBLOrgFromDBLOrgUrlJsonResponse(orgJsonResponse);
        }

        public override string ToString() => Username;

        /// <summary>
        /// Save the user name and password in the user settings
        /// </summary>
        public virtual void SaveSettings()
        {
            // Writes back to the settings the parameterless constructor reads, so the next
            // Create() starts with these credentials.
            InternetAccess.DBLPassword = Password;
            InternetAccess.DBLEmail = Username;
        }
    }
}
