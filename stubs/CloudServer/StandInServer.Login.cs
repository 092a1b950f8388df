// Stand-in for the cloud file server (RestFS) and its sign-in services, for runs and tests on this
// machine; the real servers can't be had here. Not part of the product.
namespace CloudServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The sign-in services. An account is a folder DataFolder/userName holding account.json,
    /// {"password": "...", "quota": bytes}, read at each use (so a test may raise the quota).
    /// POST /uas with the form username, password, serviceID answers 302 to /pacs?session=id, or
    /// 401 with X-UI-Enhanced-Status for bad credentials. POST /pacs?session=id gives the personal
    /// agent context, whose accountId address, GET /account/id, gives the hashed account id.
    /// </summary>
    public sealed partial class StandInServer
    {
        /// <summary>
        /// 5 GiB, the storage an account gets unless its account.json says otherwise.
        /// </summary>
        public const ulong DefaultQuota = 5368709120;

        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        /// <summary>
        /// Adds or replaces the account's password and quota; its storage is created later, by the
        /// client's POST userinfo.
        /// </summary>
        public void AddAccount(string userName, string password, ulong quota)
        {
            string folder = this.AccountFolder(userName);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "account.json"), new JObject { ["password"] = password, ["quota"] = quota }.ToString());
        }

        private string AccountFolder(string userName)
        {
            return Path.Combine(this.DataFolder, userName);
        }

        private JObject ReadAccount(string userName)
        {
            string file = Path.Combine(this.AccountFolder(userName), "account.json");
            return string.IsNullOrEmpty(userName) || userName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(file)
                ? null
                : JObject.Parse(File.ReadAllText(file));
        }

        private void AddLoginRoutes()
        {
            this.routes["uas"] = this.SignIn;
            this.routes["pacs"] = this.PersonalAgentContext;
            this.routes["account"] = this.AccountDetails;
        }

        private void SignIn(Exchange exchange)
        {
            Dictionary<string, string> form = Exchange.ParsePairs(exchange.ReadBody()).ToDictionary(pair => pair.Key, pair => pair.Value);
            string userName;
            string password;
            form.TryGetValue("username", out userName);
            form.TryGetValue("password", out password);
            JObject account = this.ReadAccount(userName);
            if (exchange.Method != "POST" || account == null || (string)account["password"] != password)
            {
                exchange.Response.Headers["X-UI-Enhanced-Status"] = "LOGIN_FAILED";
                throw new HttpError(HttpStatusCode.Unauthorized, "unknown user name or wrong password");
            }

            string sessionId = Guid.NewGuid().ToString("N");
            this.sessions[sessionId] = userName;
            exchange.Response.RedirectLocation = exchange.Origin + "/pacs?session=" + sessionId;
            exchange.Text(HttpStatusCode.Found, string.Empty);
        }

        private void PersonalAgentContext(Exchange exchange)
        {
            string sessionId = exchange.QueryValue("session");
            string userName = this.SessionUser(sessionId);
            var userData = new JObject { ["accountId"] = exchange.Origin + "/account/" + sessionId, ["email"] = userName };
            exchange.Json(HttpStatusCode.OK, new JObject { ["MobSI"] = new JObject { ["UserData"] = userData } });
        }

        private void AccountDetails(Exchange exchange)
        {
            string userName = this.SessionUser(exchange.Segments.Length > 1 ? exchange.Segments[1] : null);
            byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(userName));
            string hashedId = string.Concat(hash.Select(b => b.ToString("x2")));
            exchange.Json(HttpStatusCode.OK, new JObject { ["details"] = new JObject { ["hashedUasAccountId"] = hashedId } });
        }

        /// <summary>
        /// The user name the session was opened for; 401 for an unknown session.
        /// </summary>
        private string SessionUser(string sessionId)
        {
            string userName;
            if (string.IsNullOrEmpty(sessionId) || !this.sessions.TryGetValue(sessionId, out userName))
            {
                throw new HttpError(HttpStatusCode.Unauthorized, "unknown session");
            }

            return userName;
        }
    }
}
