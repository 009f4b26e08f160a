/*
 * Drives the login scene: checking a saved session on load, validating the fields, showing the
 * server's answers, the Facebook and offline paths, and the notification popup with its queue.
 * Type fills in both fields and presses Login in one go. Errors surface as notification text found
 * in Host.Show() and as field colours.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vellerel;
using Xunit;

public class LoginTests : GameTest
{
    static void Type(string username, string pwd)
    {
        Host.Find<InputField>("Username").text = username;
        Host.Find<InputField>("Password").text = pwd;
        Host.Run("press Login");
    }

    static Color Field(string name)
    {
        return Host.Find<Image>(name).color;
    }

    [Fact]
    public void ASavedSessionIsCheckedOnLoad()
    {
        LogIn();
        Load("login");
        // While the saved session is checked, "Syncing..." is shown and the notification cannot be
        // dismissed; one more frame lets the check finish and move to the main menu.
        Assert.Contains("\"Syncing...\"", Host.Show());
        Assert.False(Host.Find<Button>("Notification").interactable);
        Frames();
        Assert.Equal("main menu", SceneManager.GetActiveScene().name);

        // A session ID the server does not know fails the check and logs the user out.
        ApiHandler.user.SessionID = "Bearer unknown";
        Load("login");
        Assert.Contains("\"You have been logged out of this device.\"", Host.Show());
        Assert.False(ApiHandler.user.IsLoggedIn());

        ApiHandler.user.SessionID = "Bearer unknown";
        // Without a connection, the same check reports a connection error and disables Login.
        Offline(() => Load("login"));
        Assert.Contains("\"Cannot connect to the internet.\"", Host.Show());
        Assert.False(Host.Find<Button>("Login").interactable);
    }

    [Fact]
    public void LoginChecksTheUsernameThenThePassword()
    {
        Type("a!", "secret1");
        Assert.Equal(Constants.COLOR_INVALID, Field("Username"));
        Assert.Contains("\"Invalid Username\"", Host.Show());
        // An invalid username is reported with the Cross icon, and the password is not checked.
        Assert.Equal("Cross", Host.Find<Image>("Icon").sprite.name);
        Host.Run("press Notification");

        // A valid username with a three-character password marks only the password invalid, so the
        // username is checked first.
        Type("player_1", "123");
        Assert.Equal(Constants.COLOR_VALID, Field("Username"));
        Assert.Equal(Constants.COLOR_INVALID, Field("Password"));
        Assert.Contains("\"Invalid Password\"", Host.Show());
    }

    [Fact]
    public void LoginShowsTheServersAnswer()
    {
        string name = LogIn();
        ScoreManager.Instance.AddScore(700);
        Go(ApiHandler.UploadScore(1, () => { }));
        PlayerPrefs.DeleteAll();
        // Once 700 coins have been uploaded, local prefs and the local 700 are removed, so the 700
        // seen after login can only come from the server.
        ScoreManager.Instance.AddScore(-700);

        Type(name, "wrong12");
        Assert.Contains("\"Invalid Credentials\"", Host.Show());
        Assert.Equal(Constants.COLOR_INVALID, Field("Username"));
        Assert.Equal(Constants.COLOR_INVALID, Field("Password"));
        Assert.True(Host.Find<Button>("Login").interactable);
        // A rejected login restores the button and its LOGIN label, so the user can try again.
        Assert.Equal("LOGIN", Host.Find<Text>("Status").text);
        Host.Run("press Notification");

        Offline(() => Type(name, "secret1"));
        Assert.Contains("\"No Internet Connection\"", Host.Show());

        Type(name, "secret1");
        Frames();
        Assert.Equal("main menu", SceneManager.GetActiveScene().name);
        Assert.Equal(700, ScoreManager.Coins);
    }

    [Fact]
    public void FacebookLoginGoesToTheMenuOrRestoresTheButton()
    {
        // With no access token, the Facebook press gives up and restores the Login button.
        Host.Run("press Facebook");
        Assert.True(Host.Find<Button>("Login").interactable);
        Assert.Equal("LOGIN", Host.Find<Text>("Status").text);

        System.Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", System.Guid.NewGuid().ToString());
        Host.Run("press Facebook");
        Frames(3);
        Assert.Equal("main menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RegisterAndContinueOfflineLoadTheirScenes()
    {
        Host.Run("press Register");
        Assert.Equal("register", SceneManager.GetActiveScene().name);
        Load("login");
        Host.Run("press Offline");
        Assert.Equal("main menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NotificationsAreStyledByTypeQueuedAndHidden()
    {
        NotificationManager.Instance.ShowNotification("first", NotificationType.SUCCESS);
        // The second notification waits in the queue while the first one is showing.
        NotificationManager.Instance.ShowNotification("second", NotificationType.INFO, "Note");
        Assert.Equal("first", Host.Find<Text>("Body").text);
        Assert.Equal("SUCCESS", Host.Find<Text>("Title").text);
        // A SUCCESS notification is styled with its own outline colour and the Tick icon.
        Assert.Equal("(111,217,124,255)", Host.Find<Image>("Outline").color.ToString());
        Assert.Equal("Tick", Host.Find<Image>("Icon").sprite.name);

        Host.Run("press Notification");
        Assert.Equal("second", Host.Find<Text>("Body").text);
        Assert.Equal("Note", Host.Find<Text>("Title").text);
        Assert.Equal(TextAnchor.MiddleCenter, Host.Find<Text>("Title").alignment);
        Assert.Equal("(162,162,162,255)", Host.Find<Text>("Title").color.ToString());
        // An INFO notification with a custom title shows that title centred in grey and no icon.
        Assert.DoesNotContain("Icon:", Host.Show());

        NotificationManager.Instance.BlockOverlay(true);
        // While the overlay is blocked, pressing the notification does not dismiss it.
        Host.Run("press Notification");
        Assert.Contains("\"second\"", Host.Show());
        NotificationManager.Instance.BlockOverlay(false);
        Host.Run("press Notification");
        Assert.DoesNotContain("\"second\"", Host.Show());

        NotificationManager.Instance.ShowNotification("third");
        // Loading a scene drops the pending notification, while one shown after the load appears.
        Load("daily bonus");
        Assert.DoesNotContain("\"third\"", Host.Show());
        NotificationManager.Instance.ShowNotification("fourth");
        Assert.Contains("\"fourth\"", Host.Show());
    }
}
