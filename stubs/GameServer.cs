// Stand-in for the game's server: plain HTTP on 127.0.0.1 at a free port, users kept in memory
// while it runs. It answers /api/ in the shape {status, data, errors: {field: [{message, code}]}},
// with the numbers of Vellerel.ErrorCode as codes, and records each /piwik.php hit.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace Server
{
    public class GameServer
    {
        const int USERNAME_REQUIRED = 2, USERNAME_TAKEN = 3, INCORRECT_LOGIN_CREDENTIALS = 4;

        class Account
        {
            public int Id;
            public string Username, Email, Password, Country, Extra = "", Token, FbToken;
            public int PendingReferrals;
            public Dictionary<int, long> Scores = new Dictionary<int, long>();
            public List<Dictionary<string, object>> Transactions = new List<Dictionary<string, object>>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly List<Account> users = new List<Account>();
        public readonly List<string> Hits = new List<string>();
        public string Url { get; private set; }

        public static GameServer Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            GameServer server = new GameServer { Url = "http://127.0.0.1:" + port };
            server.listener.Prefixes.Add(server.Url + "/");
            server.listener.Start();
            Task.Run(server.Loop);
            return server;
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                lock (users) Handle(context);
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
            Account me = users.FirstOrDefault(u => "Bearer " + u.Token == request.Headers["Authorization"]);
            object answer = null;
            if (path == "/piwik.php")
            {
                lock (Hits) Hits.Add(request.Url.Query.TrimStart('?'));
                Console.WriteLine("[server] hit " + request.Url.Query);
            }
            else if (path == "/api/application/country/list")
            {
                answer = Ok(new[] { Country("US", "United States"), Country("GB", "United Kingdom"), Country("IN", "India") });
            }
            else if (path == "/api/moneymaker/user")
            {
                answer = SignUp(form);
            }
            else if (path == "/api/moneymaker/user/login")
            {
                Account user = users.FirstOrDefault(u => u.Username == form["username"] && u.Password == form["password"]);
                answer = user == null ? Fail("password", "Incorrect login credentials", INCORRECT_LOGIN_CREDENTIALS) : Ok(Data(user, true));
            }
            else if (path == "/api/moneymaker/user/social/facebook-login")
            {
                // A new token registers a user without a session; the next call with it logs in.
                Account user = users.FirstOrDefault(u => u.FbToken == form["fb_access_token"]);
                if (user == null)
                {
                    user = Add("fb_" + (users.Count + 1), null, null);
                    user.FbToken = form["fb_access_token"];
                    answer = Ok(Data(user, false));
                }
                else answer = Ok(Data(user, true));
            }
            else if (me == null && path.StartsWith("/api/moneymaker/"))
            {
                context.Response.StatusCode = 401;
            }
            else if (path == "/api/moneymaker/user/me")
            {
                answer = Ok(Data(me, true));
            }
            else if (path == "/api/moneymaker/user/update")
            {
                me.Email = form["email"] ?? me.Email;
                me.Password = form["password"] ?? me.Password;
                me.Country = form["country"] ?? me.Country;
                me.Extra = form["extra"] ?? me.Extra;
                me.PendingReferrals = int.Parse(form["reward_pending_referrals"] ?? me.PendingReferrals.ToString());
                answer = Ok(Data(me, true));
            }
            else if (path == "/api/moneymaker/user/transactions")
            {
                if (request.HttpMethod == "POST")
                {
                    Dictionary<string, object> transaction = new Dictionary<string, object>
                    {
                        { "id", me.Transactions.Count + 1 },
                        { "amount", double.Parse(form["amount"]) },
                        { "leaderboard_id", int.Parse(form["leaderboard_id"]) }
                    };
                    me.Transactions.Add(transaction);
                    answer = Ok(transaction);
                }
                else answer = Ok(me.Transactions);
            }
            else if (Regex.Match(path, "^/api/moneymaker/leaderboard/(\\d+)/score$") is Match m && m.Success)
            {
                me.Scores[int.Parse(m.Groups[1].Value)] = (long)double.Parse(form["score"]);
                answer = Ok(Data(me, true));
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            byte[] body = Encoding.UTF8.GetBytes(answer == null ? "" : JsonSerializer.Serialize(answer));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        object SignUp(NameValueCollection form)
        {
            if (string.IsNullOrEmpty(form["username"])) return Fail("username", "The username is required", USERNAME_REQUIRED);
            if (users.Any(u => u.Username == form["username"])) return Fail("username", "The username is taken", USERNAME_TAKEN);
            // A referral code "REF<id>" gives that user a pending referral reward.
            Account referrer = users.FirstOrDefault(u => "REF" + u.Id == form["referral_code"]);
            if (referrer != null) referrer.PendingReferrals++;
            return Ok(Data(Add(form["username"], form["email"], form["password"]), false));
        }

        Account Add(string username, string email, string password)
        {
            Account user = new Account
            {
                Id = users.Count + 1,
                Username = username,
                Email = email,
                Password = password,
                Token = Guid.NewGuid().ToString("N")
            };
            users.Add(user);
            return user;
        }

        static Dictionary<string, object> Data(Account u, bool withToken)
        {
            return new Dictionary<string, object>
            {
                { "id", u.Id },
                { "api_token", withToken ? u.Token : null },
                { "username", u.Username },
                { "email", u.Email },
                { "country", u.Country },
                { "extra", u.Extra },
                { "referral_code", "REF" + u.Id },
                { "reward_pending_referrals", u.PendingReferrals },
                { "scores", u.Scores.Select(s => new Dictionary<string, object> { { "leaderboard_id", s.Key }, { "score", s.Value }, { "app_user_id", u.Id } }) }
            };
        }

        static Dictionary<string, string> Country(string code, string name)
        {
            return new Dictionary<string, string> { { "code", code }, { "name", name } };
        }

        static object Ok(object data)
        {
            return new Dictionary<string, object> { { "status", true }, { "data", data }, { "errors", new Dictionary<string, object>() } };
        }

        static object Fail(string field, string message, int code)
        {
            return new Dictionary<string, object>
            {
                { "status", false },
                { "data", null },
                { "errors", new Dictionary<string, object> { { field, new[] { new Dictionary<string, object> { { "message", message }, { "code", code } } } } } }
            };
        }
    }
}
