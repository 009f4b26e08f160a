/*
 * Checks ApiHandler's account flows against the server: sign-up, login, the session check, user
 * updates with extras, countries, transactions, and Facebook login and sharing. Most tests drive
 * ApiHandler's coroutines through the inherited helpers and then assert on the static state of
 * ApiHandler, ScoreManager and PlayerPrefs. Several tests clear PlayerPrefs before a fresh login,
 * so the values they assert next come from that login's answer. Private members of ApiHandler are
 * reached by reflection to reset its static state or to call the Facebook check directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;
using Vellerel;
using Xunit;

public class AccountTests : GameTest
{
    /// <summary>
    /// Stays null until an error callback stores its code, so Assert.Null(failure) means no call
    /// failed; xUnit makes a new instance for each test, so it starts null every time.
    /// </summary>
    ErrorCode? failure;

    [Fact]
    public void RegisterRefusesATakenUsername()
    {
        string name = LogIn();
        Go(ApiHandler.Register(name, "other@mail.example", "secret1", null, () => { }, e => failure = e));
        Assert.Equal(ErrorCode.USERNAME_TAKEN, failure);
    }

    [Fact]
    public void LoginStoresTheSessionAndTheServersScores()
    {
        string name = LogIn();
        // The 1500 is uploaded to leaderboard 1 and then taken back locally, so the 1500 coins
        // asserted after the login can only come from the server's score.
        ScoreManager.Instance.AddScore(1500);
        Go(ApiHandler.UploadScore(1, () => { }));
        ScoreManager.Instance.AddScore(-1500);
        PlayerPrefs.DeleteAll();
        Go(ApiHandler.Login(name, "secret1", () => { }, e => failure = e));
        Assert.Null(failure);
        // The server matches the Authorization header against "Bearer " plus the token, so the
        // stored session must carry that prefix.
        Assert.StartsWith("Bearer ", ApiHandler.user.SessionID);
        Assert.Equal(name, ApiHandler.user.Username);
        Assert.Equal(name + "@mail.example", ApiHandler.user.Email);
        Assert.Equal("REF" + ApiHandler.user.ID, ApiHandler.user.ReferralCode);
        Assert.Equal(1500, ScoreManager.Coins);
        Assert.Equal(1500, ApiHandler.user.ServerScore[1]);
    }

    [Fact]
    public void LoginFailsOnAWrongPasswordOrWithNoServer()
    {
        string name = LogIn();
        Go(ApiHandler.Login(name, "wrong12", () => { }, e => failure = e));
        Assert.Equal(ErrorCode.INCORRECT_LOGIN_CREDENTIALS, failure);
        Offline(() => Go(ApiHandler.Login(name, "secret1", () => { }, e => failure = e)));
        Assert.Equal(ErrorCode.NETWORK_PROBLEM, failure);
    }

    [Fact]
    public void GetMeUpdatesTheReferralsOrLogsOutAnUnknownSession()
    {
        LogIn();
        string session = ApiHandler.user.SessionID;
        // The second user signs up with the first user's referral code, which raises the first
        // user's pending referrals on the server; putting the first session back makes GetMe read
        // that user, giving 1.
        LogIn("REF" + ApiHandler.user.ID);
        ApiHandler.user.SessionID = session;
        bool done = false;
        Go(ApiHandler.GetMe(() => done = true, e => failure = e));
        Assert.True(done);
        Assert.Equal(1, ApiHandler.user.rewardPendingReferrals);

        // No account has this token, so the server answers 401; GetMe must then report
        // UNAUTHORIZED, end the login and remove the saved TC_ID.
        ApiHandler.user.SessionID = "Bearer unknown";
        Go(ApiHandler.GetMe(() => { }, e => failure = e));
        Assert.Equal(ErrorCode.UNAUTHORIZED, failure);
        Assert.False(ApiHandler.user.IsLoggedIn());
        Assert.False(PlayerPrefs.HasKey("TC_ID"));
    }

    [Fact]
    public void UpdatedUserAndExtrasComeBackOnTheNextLogin()
    {
        string name = LogIn();
        Go(ApiHandler.UpdateUser("new@mail.example", null, "IN"));
        ApiHandler.user.SetExtras("level", "3");
        // SetExtras is not run through Go, so three frames give what it starts time to reach the
        // server before PlayerPrefs is cleared.
        Frames(3);
        PlayerPrefs.DeleteAll();
        Go(ApiHandler.Login(name, "secret1", () => { }, e => failure = e));
        Assert.Equal("new@mail.example", ApiHandler.user.Email);
        Assert.Equal("IN", ApiHandler.user.Country);
        Assert.Equal("3", ApiHandler.user.Extras["level"]);
    }

    [Fact]
    public void CountriesAreFetchedAndSaved()
    {
        // The server lists three countries with United States first, which both this assert and
        // the count of saved countries rely on.
        Go(ApiHandler.Instance.GetCountries(null));
        Assert.Equal("United States", ApiHandler.Countries[0].name);
        Assert.Equal(3, JsonConvert.DeserializeObject<Country[]>(PlayerPrefs.GetString("TC_COUNTRIES")).Length);
    }

    [Fact]
    public void ARestartReadsTheSavedCountriesAndSyncsTheSavedSession()
    {
        LogIn();
        PlayerPrefs.SetString("TC_COUNTRIES", "[{\"code\":\"FR\",\"name\":\"France\"}]");
        // With the private Initialized flag reset, the next use of ApiHandler reads the France
        // list just saved instead of the server's list.
        typeof(ApiHandler).GetField("Initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        bool updated = false;
        ApiHandler.OnUserUpdate.AddListener(() => updated = true);
        Assert.Equal("France", ApiHandler.Countries[0].name);
        Frames(3);
        Assert.True(updated);
    }

    [Fact]
    public void ACreatedTransactionJoinsTheHistoryOrFails()
    {
        LogIn();
        typeof(ApiHandler).GetField("TransactionHistory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        UserTransaction[] history = null;
        bool failed = false;
        // The offline attempt must call the failure callback and add no entry, as the later
        // Assert.Single shows.
        Offline(() => Go(ApiHandler.CreateTransaction(25, h => history = h, () => failed = true)));
        Assert.True(failed);
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE, 2.5 prints as 2,5, so the asserted 2.5 checks that the amount is sent in a
        // form that reads back as 2.5; the finally puts the culture back for other tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Go(ApiHandler.CreateTransaction(2.5f, h => history = h, () => { })); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(2.5f, Assert.Single(history).amount);
        Go(ApiHandler.GetTransactions(h => history = h));
        Assert.Equal(2.5f, Assert.Single(history).amount);
    }

    [Fact]
    public void FacebookLoginRegistersThenLogsInOrFailsWhenCancelled()
    {
        bool cancelled = false;
        ApiHandler.LoginWithFacebook(() => { }, () => cancelled = true);
        Assert.True(cancelled);

        // A fresh token means the server has no user for it, so this first login registers a new
        // fb_ user.
        System.Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", System.Guid.NewGuid().ToString());
        int logins = 0;
        ApiHandler.LoginWithFacebook(() => logins++, () => throw new System.Exception("failed"));
        Frames(5);
        string name = ApiHandler.user.Username;
        Assert.StartsWith("fb_", name);
        PlayerPrefs.DeleteAll();
        // With PlayerPrefs cleared, the same token finds that user and now gets its session back,
        // giving the second login under the same name.
        ApiHandler.LoginWithFacebook(() => logins++, () => throw new System.Exception("failed"));
        Frames(5);
        Assert.Equal(2, logins);
        Assert.Equal(name, ApiHandler.user.Username);
        Assert.True(ApiHandler.user.IsLoggedIn());

        // The check that follows a login answered without a session keeps the server's coins.
        ScoreManager.Instance.AddScore(1500);
        Go(ApiHandler.UploadScore(1, () => { }));
        // LoginCheckWithFB is private, so it is invoked by reflection with the token, a callback
        // that counts a third login, and null as its last argument.
        MethodInfo check = typeof(ApiHandler).GetMethod("LoginCheckWithFB", BindingFlags.NonPublic | BindingFlags.Instance);
        Go((IEnumerator)check.Invoke(ApiHandler.Instance, new object[] { System.Environment.GetEnvironmentVariable("FB_ACCESS_TOKEN"), (System.Action)(() => logins++), null }));
        Assert.Equal(3, logins);
        Assert.Equal(1500, ScoreManager.Coins);
    }

    [Fact]
    public void ShareAppToFacebookSharesTheStoreLink()
    {
        ApiHandler.ShareAppToFacebook();
        Assert.Contains(FB.SharedLinks, l => l.ToString().Contains("itunes.apple.com"));
    }
}
