/*
 * Talks to the game's dashboard server for password and Facebook login, registration, fetching and
 * updating the current user, uploading leaderboard scores, and loading the country list and
 * transaction history. Each call is a coroutine that sends a WWWForm with an Authorization header,
 * waits on WWW, deserializes an ApiResponse with Newtonsoft.Json and routes the status or error
 * codes to the caller's callbacks. The header holds the app secret before login and the user's
 * session token after. The static user, countries and transaction history are shared state, lazily
 * initialized on first read. The login paths funnel server data through SetUserInfo into user,
 * ScoreManager and PlayerPrefs keys prefixed TC_.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace Vellerel
{
    /// <summary>
    /// Singleton host whose Instance runs the coroutines that static methods start internally. The
    /// public static coroutines still need the caller's own StartCoroutine.
    /// </summary>
    public class ApiHandler : Singleton<ApiHandler>
    {
        const string BASE_URL = "https://dashboard.example/api/";
        const string LOGIN_URL = BASE_URL + "moneymaker/user/login";
        const string GETME_URL = BASE_URL + "moneymaker/user/me";
        const string FB_LOGIN_URL = BASE_URL + "moneymaker/user/social/facebook-login";
        const string SIGNUP_URL = BASE_URL + "moneymaker/user";
        const string QUEUE_URL = BASE_URL + "application/request/queue";
        const string UPDATE_URL = BASE_URL + "moneymaker/user/update";
        const string COUNTRY_URL = BASE_URL + "application/country/list";
        const string TRANSACTION_URL = BASE_URL + "moneymaker/user/transactions";

        /// <summary>
        /// Complete Authorization header value, used before a session exists: login, registration,
        /// Facebook login and the country list.
        /// </summary>
        const string APP_SECRET = "Bearer YOUR_APP_SECRET";

        /// <summary>
        /// String forms of the leaderboard ids; SetUserInfo maps id 1 to coins and id 2 to ingots.
        /// </summary>
        const string COIN_LEADERBOARD_ID = "1";
        const string INGOT_LEADERBOARD_ID = "2";

        /// <summary>
        /// For Leaderboard 2 this yields the base plus moneymaker/leaderboard/2/. The update URL
        /// appends score to give moneymaker/leaderboard/2/score.
        /// </summary>
        static string GetLeaderboardUrl(int Leaderboard)
        {
            return BASE_URL + "moneymaker/leaderboard/"+ Leaderboard +"/";
        }
        static string GetLeaderboardUpdateUrl(int Leaderboard)
        {
            return GetLeaderboardUrl(Leaderboard) + KEY_SCORE;
        }

        const string KEY_USERNAME = "username";
        const string KEY_DEVICENAME = "device_name";
        const string KEY_URL = "url";
        const string KEY_AMOUNT = "amount";
        const string KEY_LEADERBOARD_ID = "leaderboard_id";
        const string KEY_QUEUED_REQUEST_ID = "queued_request_id";
        const string KEY_METHOD = "method";
        const string KEY_HEADERS = "headers";
        const string KEY_DATA = "data";
        const string KEY_DATA_TYPE = "data_type";

        const string KEY_SCORE = "score";


        const string KEY_EMAIL = "email";
        const string KEY_PASSWORD = "password";
        const string KEY_FB_ACCESS_TOKEN = "fb_access_token";
        const string KEY_COUNTRY = "country";
        const string KEY_EXTRAS = "extra";
        const string KEY_REFERRALS = "reward_pending_referrals";
        const string KEY_REFERRAL_CODE = "referral_code";


        /// <summary>
        /// Both keys name the Authorization header. Which one is used only says whether the app
        /// secret or the user's session token is its value.
        /// </summary>
        const string KEY_APP_SECRET = "Authorization";
        const string KEY_SESSION_ID = "Authorization";

        public static bool LoggedIn = false;

        /// <summary>
        /// Set at the start of Initialize so that the user getter, reached again through GetMe
        /// inside it, does not recurse.
        /// </summary>
        static bool Initialized = false;

        static User _user;
        static Uri URL = new Uri("https://www.google.com");

        /// <summary>
        /// Fired when the startup GetMe refresh succeeds.
        /// </summary>
        public static UnityEvent OnUserUpdate = new UnityEvent();
        static Country[] _countries;
        /// <summary>
        /// Null until the TC_COUNTRIES cache or GetCountries fills it; reading it runs Initialize
        /// once.
        /// </summary>
        public static Country[] Countries
        {
            get {
                if (!Initialized) { Initialize(); }
                return _countries; }
            private set
            {
                _countries = value;
            }
        }

        /// <summary>
        /// Runs once, on the first access to user or Countries. It builds a User and, when that
        /// User reports a login, refreshes it from the server; failures are ignored because OnFail
        /// is null. It then loads the cached country list.
        /// </summary>
        static void Initialize()
        {
            Initialized = true;
            _user = new User();

            if (_user.IsLoggedIn())
            {
                Instance.StartCoroutine(GetMe(delegate
                {
                    OnUserUpdate.Invoke();
                }, null));
            }

            if(PlayerPrefs.HasKey("TC_COUNTRIES"))
            {
                Countries = JsonConvert.DeserializeObject<Country[]>(PlayerPrefs.GetString("TC_COUNTRIES"));
            }
        }

        /// <summary>
        /// Fetches the country list using the app secret. On a network error it ends without
        /// calling Callback and leaves Countries unchanged. On success the list is cached as JSON
        /// under TC_COUNTRIES, which Initialize reloads next session.
        /// </summary>
        public IEnumerator GetCountries(Action Callback)
        {
            Dictionary<string, string> Headers = new Dictionary<string, string>() {
                {KEY_APP_SECRET, APP_SECRET }
            };
            WWW www = new WWW(COUNTRY_URL, null, Headers);
            yield return www;
            
            if (www.error != null) yield break;

            Countries =JsonConvert.DeserializeObject<APIResponseCountries>(www.text).data;
            PlayerPrefs.SetString("TC_COUNTRIES",JsonConvert.SerializeObject(Countries));
            if (www.error == null && Callback != null)
            {
                Callback();
            }
        }

        /// <summary>
        /// Lazily initialized; GetMe and the login paths may replace it with a fresh User.
        /// </summary>
        public static User user
        {
            get {
                if (!Initialized) { Initialize(); }
                return _user; }
            private set
            {
                _user = value;
            }
        }

        /// <summary>
        /// Posts the stored total for one leaderboard with the session token, and does nothing for
        /// a logged-out user. The leaderboard id must be a key of user.score, which SetUserInfo
        /// guarantees for 1 and 2. OnSuccess is required and runs only when the request has no
        /// error.
        /// </summary>
        public static IEnumerator UploadScore(int Scoreboard,Action OnSuccess)
        {
            if (!user.IsLoggedIn()) yield break;

            WWWForm form = new WWWForm();
            form.AddField(KEY_SCORE, _user.score[Scoreboard].ToString());

            Dictionary<string, string> Headers = new Dictionary<string, string>();
            Headers.Add(KEY_SESSION_ID, user.SessionID);
            WWW www = new WWW(GetLeaderboardUpdateUrl(Scoreboard), form.data, Headers);

            yield return www;

            if (www.error == null)
            {
                OnSuccess();
            }
        }

        /// <summary>
        /// Password login. A network error reports NETWORK_PROBLEM. Server errors map as follows:
        /// any username error becomes USERNAME_REQUIRED, a password error becomes its first code,
        /// and anything else becomes the first code of the first error list, each cast to
        /// ErrorCode.
        /// </summary>
        public static IEnumerator Login(string username, string pwd, Action OnSuccess, Action<ErrorCode> OnFail)
        {
            WWWForm form = new WWWForm();
            form.AddField(KEY_USERNAME, username);
            form.AddField(KEY_DEVICENAME, Application.platform.ToString());
            form.AddField(KEY_PASSWORD, pwd);

            Dictionary<string, string> Headers = new Dictionary<string, string>();
            Headers.Add(KEY_APP_SECRET, APP_SECRET);
            WWW www = new WWW(LOGIN_URL, form.data, Headers);

            yield return www;

            if (www.error != null)
            {
                OnFail(ErrorCode.NETWORK_PROBLEM);
                yield break;
            }

            ApiResponse<ApiResponseData> response = JsonConvert.DeserializeObject<ApiResponse<ApiResponseData>>(www.text);
            if (response.status)
            {
                // Wiping PlayerPrefs drops the previous account's cached TC_ data before the new
                // account's data is written.
                PlayerPrefs.DeleteAll();
                // Adding the negated totals brings each one to zero. For example, Coins 120 gets
                // AddScore(-120), so the old account's balance does not carry into the new one.
                ScoreManager.Instance.AddScore(-ScoreManager.Coins);
                ScoreManager.Instance.AddExperience(-ScoreManager.Experience);
                ScoreManager.Instance.AddIngot(-ScoreManager.Ingots);
                SetUserInfo(response.data);
                OnSuccess();
            }
            else if (response.errors.ContainsKey(KEY_USERNAME)) OnFail(ErrorCode.USERNAME_REQUIRED);
            else if (response.errors.ContainsKey(KEY_PASSWORD))
                OnFail((ErrorCode)response.errors[KEY_PASSWORD][0].code);
            else OnFail((ErrorCode)response.errors.Values.First()[0].code);
        }

        /// <summary>
        /// Refreshes the session against the server; both callbacks are optional. The error text
        /// 401 Unauthorized means the token is no longer accepted, so prefs are wiped and user
        /// becomes a new User before UNAUTHORIZED is reported. On success only the pending-referral
        /// count is copied from the response.
        /// </summary>
        public static IEnumerator GetMe(Action OnSuccess, Action<ErrorCode> OnFail)
        {
            Dictionary<string, string> Headers = new Dictionary<string, string>();
            Headers.Add(KEY_APP_SECRET, user.SessionID);
            WWW www = new WWW(GETME_URL, null, Headers);

            yield return www;

            if (www.error != null)
            {
                if (www.error.Equals("401 Unauthorized"))
                {
                    PlayerPrefs.DeleteAll();
                    user = new User();
                    if (OnFail != null) OnFail(ErrorCode.UNAUTHORIZED);
                }
                else
                {
                    if (OnFail != null) OnFail(ErrorCode.NETWORK_PROBLEM);
                }
                yield break;
            }

            ApiResponse<ApiResponseData> response = JsonConvert.DeserializeObject<ApiResponse<ApiResponseData>>(www.text);
            if (response.status)
            {
                user.rewardPendingReferrals = response.data.reward_pending_referrals;
                if (OnSuccess != null) OnSuccess();
            }
            else
            {
                if (OnFail == null) yield break;
                if (response.errors.ContainsKey(KEY_USERNAME)) OnFail(ErrorCode.USERNAME_REQUIRED);
                else if (response.errors.ContainsKey(KEY_PASSWORD))
                    OnFail((ErrorCode)response.errors[KEY_PASSWORD][0].code);
                else OnFail((ErrorCode)response.errors.Values.First()[0].code);
            }
        }

        /// <summary>
        /// Copies a server user record into user, PlayerPrefs and ScoreManager; every login path
        /// and UpdateUser ends here.
        /// </summary>
        private static void SetUserInfo(ApiResponseData data)
        {
            // The token becomes the full header value, e.g. abc turns into Bearer abc. Responses
            // without a token keep the current session.
            if (!string.IsNullOrEmpty(data.api_token))
            {
                user.SessionID = "Bearer " + data.api_token;
            }
            user.Email = data.email;
            // The cast throws InvalidOperationException if the response has no id.
            user.ID = (int)data.id;
            user.Username = data.username;

            // extra is a JSON string holding a flat string dictionary; if it fails to parse,
            // Extras keeps its previous value.
            if (!string.IsNullOrEmpty(data.extra))
            {
                try
                {
                    user.Extras = JsonConvert.DeserializeObject<Dictionary<string, string>>(data.extra);
                }
                catch (Exception ex)
                {
                }
            }
            if (!string.IsNullOrEmpty(data.country))
            {
                user.Country = data.country;
            }

            user.ReferralCode = data.referral_code;
            user.rewardPendingReferrals = data.reward_pending_referrals;

            if (user.Extras != null)
            {
                PlayerPrefs.SetString("TC_EXTRAS",JsonConvert.SerializeObject(user.Extras));
                // A stored exp value replaces the local experience total; int.Parse throws if the
                // value is not a whole number.
                if (user.Extras.ContainsKey("exp"))
                {
                    ScoreManager.Experience = int.Parse(user.Extras["exp"]);
                    ScoreManager.Instance.AddExperience();
                }
            }
            // Rebuilds the score table from the server. For example, scores holding only
            // leaderboard 1 with 300 give Coins 300 and score {1: 300, 2: 0}. Missing leaderboards
            // are added as 0 so that later lookups such as UploadScore find both keys. A repeated
            // leaderboard_id makes Add throw.
            if (data.scores != null)
            {
                user.score = new Dictionary<int, double>();
                foreach (Score s in data.scores)
                {
                    user.score.Add(s.leaderboard_id, s.score);
                }

                if (user.score.ContainsKey(1))
                {
                    ScoreManager.Coins = (long)user.score[1];
                }
                else
                {
                    user.score.Add(1, 0);
                }

                if (user.score.ContainsKey(2))
                {
                    ScoreManager.Ingots = (long)user.score[2];
                }
                else
                {
                    user.score.Add(2, 0);
                }
                // ServerScore is a separate copy, so later local changes to score leave the last
                // server totals intact. It is also cached under TC_SERVER_SCORE.
                user.ServerScore = new Dictionary<int, double>(user.score);
                PlayerPrefs.SetString("TC_SERVER_SCORE", JsonConvert.SerializeObject( user.ServerScore));
                ScoreManager.Instance.AddScore();
                ScoreManager.Instance.AddIngot();
            }
        }

        /// <summary>
        /// Creates an account; on success only OnSuccess runs, and no session or user data is
        /// stored. The referral code is sent only when non-empty. Errors are checked in the order
        /// username, password, email, referral code, and each is reported with its first code.
        /// Errors under any other key call neither callback.
        /// </summary>
        public static IEnumerator Register(string username, string email, string pwd, string referral_code, Action OnSuccess, Action<ErrorCode> OnFail)
        {
            WWWForm form = new WWWForm();
            form.AddField(KEY_USERNAME, username);
            form.AddField(KEY_EMAIL, email);
            form.AddField(KEY_PASSWORD, pwd);
            if (!string.IsNullOrEmpty(referral_code))
            {
                form.AddField(KEY_REFERRAL_CODE, referral_code);
            }
            Dictionary<string, string> Headers = new Dictionary<string, string>() {
                {KEY_APP_SECRET, APP_SECRET }
            };
            WWW www = new WWW(SIGNUP_URL, form.data, Headers);
            yield return www;

            if (www.error != null)
            {
                OnFail(ErrorCode.NETWORK_PROBLEM);
                yield break;
            }

            ApiResponse<ApiResponseData> response = JsonConvert.DeserializeObject<ApiResponse<ApiResponseData>>(www.text);
            if (response.status)
            {
                OnSuccess();
            }
            else if (response.errors.ContainsKey(KEY_USERNAME))
                OnFail((ErrorCode)response.errors[KEY_USERNAME][0].code);
            else if (response.errors.ContainsKey(KEY_PASSWORD))
                OnFail((ErrorCode)response.errors[KEY_PASSWORD][0].code);
            else if (response.errors.ContainsKey(KEY_EMAIL))
                OnFail((ErrorCode)response.errors[KEY_EMAIL][0].code);
            else if (response.errors.ContainsKey(KEY_REFERRAL_CODE))
                OnFail((ErrorCode)response.errors[KEY_REFERRAL_CODE][0].code);
        }

        /// <summary>
        /// Sends the current username plus any non-empty fields. An Extras argument replaces the
        /// stored extras in the request; otherwise the stored ones are resent. On success the
        /// server's record goes through SetUserInfo, so its scores and extras overwrite local
        /// state.
        /// </summary>
        public static IEnumerator UpdateUser(string email = null, string pwd = null, string country = null, Action OnSuccess = null, Action<ErrorCode> OnFail = null, Dictionary<string,string> Extras = null)
        {
            WWWForm form = new WWWForm();
            form.AddField(KEY_USERNAME, user.Username);
            if (!string.IsNullOrEmpty(email)) form.AddField(KEY_EMAIL, email);
            if (!string.IsNullOrEmpty(pwd)) form.AddField(KEY_PASSWORD, pwd);
            if (!string.IsNullOrEmpty(country)) form.AddField(KEY_COUNTRY, country);

            if(Extras !=null)form.AddField(KEY_EXTRAS, JsonConvert.SerializeObject(Extras));
            else if(user.Extras != null)form.AddField(KEY_EXTRAS, JsonConvert.SerializeObject(user.Extras));

            form.AddField(KEY_REFERRALS, user.RewardPendingReferrals);

            Dictionary<string, string> Headers = new Dictionary<string, string>();
            Headers.Add(KEY_SESSION_ID, user.SessionID);
            WWW www = new WWW(UPDATE_URL, form.data, Headers);

            yield return www;

            if (www.error != null)
            {
                if(OnFail != null)OnFail(ErrorCode.NETWORK_PROBLEM);
                yield break;
            }

            ApiResponse<ApiResponseData> response = JsonConvert.DeserializeObject<ApiResponse<ApiResponseData>>(www.text);
            if (response.status)
            {
                SetUserInfo(response.data);
                if (OnSuccess != null) OnSuccess();
            }
            else
            {
                if (OnFail == null) yield break;
                if (response.errors.ContainsKey(KEY_USERNAME))
                    OnFail((ErrorCode)response.errors[KEY_USERNAME][0].code);
                else if (response.errors.ContainsKey(KEY_PASSWORD))
                    OnFail((ErrorCode)response.errors[KEY_PASSWORD][0].code);
                else if (response.errors.ContainsKey(KEY_EMAIL))
                    OnFail((ErrorCode)response.errors[KEY_EMAIL][0].code);
                else if (response.errors.ContainsKey(KEY_COUNTRY))
                    OnFail((ErrorCode)response.errors[KEY_COUNTRY][0].code);
            }
        }

        /// <summary>
        /// Asks the Facebook SDK for public_profile. The SDK callback hands its result to
        /// FBLoginCallback on the singleton, because the server exchange has to wait on WWW inside
        /// a coroutine.
        /// </summary>
        public static void LoginWithFacebook(Action OnSuccess, Action OnFail)
        {
            FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, result =>
              {
                  Instance.StartCoroutine(FBLoginCallback(result, OnSuccess, OnFail));
              });
        }

        /// <summary>
        /// A null result, an SDK error, a cancel or an empty raw result all end in OnFail.
        /// Otherwise the access token from the SDK's raw JSON is posted to the Facebook login
        /// endpoint.
        /// </summary>
        private static IEnumerator FBLoginCallback(IResult result, Action OnSuccess, Action OnFail)
        {
            if (result == null)
            {
                OnFail();
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                OnFail();
            }
            else if (result.Cancelled)
            {
                OnFail();
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                FBResponse response = JsonConvert.DeserializeObject<FBResponse>(result.RawResult);
                WWWForm form = new WWWForm();
                form.AddField(KEY_FB_ACCESS_TOKEN, response.access_token);
                Dictionary<string, string> Headers = new Dictionary<string, string>() {
                    {KEY_APP_SECRET, APP_SECRET }
                };
                WWW www = new WWW(FB_LOGIN_URL, form.data, Headers);
                yield return www;

                if (www.error != null)
                {
                    OnFail();
                    yield break;
                }

                ApiResponse<ApiResponseData> _response = JsonConvert.DeserializeObject<ApiResponse<ApiResponseData>>(www.text);
                if (_response.status)
                {
                    if (string.IsNullOrEmpty(_response.data.api_token))
                    {
                        // A success without api_token triggers one identical request through
                        // LoginCheckWithFB, which accepts whatever success it gets.
                        Instance.StartCoroutine(Instance.LoginCheckWithFB(response.access_token, OnSuccess, OnFail));
                    }
                    else
                    {
                        // With a token the account switches at once: prefs are wiped and a fresh
                        // User receives the server record.
                        PlayerPrefs.DeleteAll();
                        user = new User();
                        SetUserInfo(_response.data);
                        OnSuccess();
                    }
                }
                else
                {
                    OnFail();
                }
            }
            else
            {
                OnFail();
            }
        }

        /// <summary>
        /// Repeats the Facebook token exchange. On success it resets prefs, user and the three
        /// ScoreManager totals the same way Login does, then applies the record.
        /// </summary>
        IEnumerator LoginCheckWithFB(string access_token, Action OnSuccess, Action OnFail)
        {
            WWWForm form = new WWWForm();
            form.AddField(KEY_FB_ACCESS_TOKEN, access_token);
            Dictionary<string, string> Headers = new Dictionary<string, string>() {
                {KEY_APP_SECRET, APP_SECRET }
            };
            WWW www = new WWW(FB_LOGIN_URL, form.data, Headers);
            yield return www;

            if (www.error != null)
            {
                OnFail();
                yield break;
            }

            ApiResponse<ApiResponseData> _response = JsonConvert.DeserializeObject<ApiResponse<ApiResponseData>>(www.text);
            if (_response.status)
            {
                PlayerPrefs.DeleteAll();
                user = new User();
                ScoreManager.Instance.AddScore(-ScoreManager.Coins);
                ScoreManager.Instance.AddExperience(-ScoreManager.Experience);
                ScoreManager.Instance.AddIngot(-ScoreManager.Ingots);
                SetUserInfo(_response.data);
                OnSuccess();
            }
            else
            {
                OnFail();
            }
        }

        /// <summary>
        /// Posts a transaction of Amount against the ingot leaderboard, with score 0 and the
        /// session token. InvariantCulture keeps the decimal point fixed, so 2.5 is sent as 2.5
        /// even on a locale that writes 2,5.
        /// </summary>
        public static IEnumerator CreateTransaction(float Amount, Action<UserTransaction[]> OnSuccess, Action OnFail)
        {
            WWWForm form = new WWWForm();

            form.AddField(KEY_AMOUNT, Amount.ToString(CultureInfo.InvariantCulture));
            form.AddField(KEY_LEADERBOARD_ID, INGOT_LEADERBOARD_ID);
            form.AddField(KEY_SCORE, 0);

            Dictionary<string, string> Headers = new Dictionary<string, string>() {
                {KEY_APP_SECRET, user.SessionID }
            };

            WWW www = new WWW(TRANSACTION_URL, form.data, Headers);

            yield return www;
            if (www.error != null)
            {
                OnFail();
                yield break;
            }
            ApiResponse<UserTransaction> response = JsonConvert.DeserializeObject<ApiResponse<UserTransaction>>(www.text);
            if (response.status)
            {
                // Appends the server's new transaction by copying into an array one element
                // longer. For example, three entries become four, with the new one at index 3. The
                // PlayerPrefs copy is not updated here.
                if (TransactionHistory == null) TransactionHistory = new UserTransaction[0];
                UserTransaction[] temp = new UserTransaction[TransactionHistory.Length + 1];
                Array.Copy(TransactionHistory, temp, TransactionHistory.Length);
                temp[TransactionHistory.Length] = response.data;
                TransactionHistory = temp;
                OnSuccess(TransactionHistory);
            }
            else OnFail();
        }

        /// <summary>
        /// In-memory transaction cache shared by CreateTransaction and GetTransactions; null until
        /// the first load.
        /// </summary>
        static UserTransaction[] TransactionHistory = null;

        /// <summary>
        /// Callback can run twice: first at once with the memory or PlayerPrefs copy, then with the
        /// server list, which replaces both caches. On a network error or a false status only the
        /// first call happens, or none when nothing is cached.
        /// </summary>
        public static IEnumerator GetTransactions(Action<UserTransaction[]> Callback){
            if(TransactionHistory != null)Callback(TransactionHistory);
            else if(PlayerPrefs.HasKey("TC_TRANSACTION_HOSTORY")){
                TransactionHistory = Utils.GetDeserialized<UserTransaction[]>("TC_TRANSACTION_HOSTORY");
                Callback(TransactionHistory);
            }

            Dictionary<string, string> Headers = new Dictionary<string, string>() {
                {KEY_APP_SECRET, user.SessionID }
            };

            WWW www = new WWW(TRANSACTION_URL, null, Headers);

            yield return www;
            if (www.error != null)
            {
                yield break;
            }
            ApiResponse<UserTransaction[]> response = JsonConvert.DeserializeObject<ApiResponse<UserTransaction[]>>(www.text);
            if (!response.status) yield break;

            TransactionHistory = response.data;
            PlayerPrefs.SetString("TC_TRANSACTION_HOSTORY",JsonConvert.SerializeObject(TransactionHistory));
            Callback(TransactionHistory);
        }

        /// <summary>
        /// Opens the Facebook share dialog for the app's store page, with an empty title and
        /// description and no result callback.
        /// </summary>
        public static void ShareAppToFacebook()
        {
            FB.ShareLink(new Uri("https://itunes.apple.com/app/idYOUR_APP_STORE_ID"), string.Empty, string.Empty, null, null);
        }
    }

    /// <summary>
    /// Shape of the SDK's raw login JSON; only access_token is read.
    /// </summary>
    class FBResponse
    {
        public string access_token;
        public string key_hash;
        public string expiration_timestamp;
        public string callback_id;
        public string last_refresh;
        public string user_id;
        public bool opened;
        public string[] granted_permissions;
        public string[] declined_permissions;
    }

    /// <summary>
    /// Envelope of every server reply. status chooses between data and errors, and errors maps a
    /// field name to its list of problems, of which the handlers read only the first.
    /// </summary>
    class ApiResponse<T>
    {
        public bool status;
        public T data;
        public Dictionary<string, List<ApiResponseError>> errors;
    }

    /// <summary>
    /// Server user record. The nullable ints accept null JSON values, and extra holds a nested JSON
    /// string.
    /// </summary>
    class ApiResponseData
    {
        public int? id;
        public int? application_id;
        public string api_token;
        public string username;
        public string email;
        public string first_name;
        public string last_name;
        public string gender_string;
        public string referral_code;
        public int reward_pending_referrals;
        public string total_referrals;
        public int? gender;
        public string country;
        public string extra;
        public int? created_at;
        public Score[] scores;
    }

    /// <summary>
    /// One leaderboard total: leaderboard_id becomes the key and score the value in user.score.
    /// </summary>
    class Score
    {
        public long score;
        public int application_id;
        public int app_user_id;
        public int modified_at;
        public int leaderboard_id;
    }

    /// <summary>
    /// code is cast directly to ErrorCode, so the server's numbers share that enum's values.
    /// </summary>
    class ApiResponseError
    {
        public string message;
        public int code;
    }
}
