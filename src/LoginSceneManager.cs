/*
 * Drives the login screen: on start it resumes an existing session by fetching the profile, and
 * otherwise lets the user log in with a name and password or through Facebook, register, or go on
 * offline. Every successful path loads the main menu. Request callbacks re-enable the login button
 * and restore the status text, which is saved on start, on failure.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Vellerel;

public class LoginSceneManager : Singleton<LoginSceneManager>
{
	public InputField UsernameField;
	public InputField PwdField;

	public Image UsernameImage;
	public Image PwdImage;

	public Button LoginButton;
  public Text StatusText;

  string DefaultStatusText;

	void Start()
	{
		// Saved so the failure callbacks can put the label back after "PROCESSING".
		DefaultStatusText = StatusText.text;
		CheckLogin();
	}

	public void CheckLogin()
	{
		if (ApiHandler.user.IsLoggedIn())
		{
			NotificationManager.Instance.ShowNotification("Getting information from server...", NotificationType.INFO, "Syncing...");
			// The overlay stays blocked until the profile request succeeds or OnFail handles a
			// network or unauthorized error.
			NotificationManager.Instance.BlockOverlay(true);
			StartCoroutine(ApiHandler.GetMe(delegate() {
				SceneManager.LoadScene("main menu");
        }, OnFail));

		}
	}
	void OnFail(ErrorCode error){
		switch(error){
			case ErrorCode.NETWORK_PROBLEM:
				NotificationManager.Instance.HideNotification();
				NotificationManager.Instance.ShowNotification("Cannot connect to the internet.", NotificationType.ERROR);
				NotificationManager.Instance.BlockOverlay(false);
				// With no connection, only the offline and other options stay usable.
				LoginButton.interactable = false;
			break;
			case ErrorCode.UNAUTHORIZED:
				NotificationManager.Instance.HideNotification();
				NotificationManager.Instance.ShowNotification("You have been logged out of this device.", NotificationType.ERROR);
				NotificationManager.Instance.BlockOverlay(false);
			break;
		}

	}

	public void Login()
	{
		// Username is checked first, so a bad password is reported only once the name is valid.
		if (!Utils.ValidateUsername(UsernameField.text))
		{
			UsernameImage.color=Constants.COLOR_INVALID;
			NotificationManager.Instance.ShowNotification("Invalid Username", NotificationType.ERROR);
		}
		else
		{
			UsernameImage.color=Constants.COLOR_VALID;
			if (!Utils.ValidatePwd(PwdField.text))
			{
				PwdImage.color=Constants.COLOR_INVALID;
				NotificationManager.Instance.ShowNotification("Invalid Password", NotificationType.ERROR);
			}
			else
			{
				PwdImage.color=Constants.COLOR_VALID;
				// Disabled here so the request cannot be sent twice. The failure callback
				// re-enables it.
				LoginButton.interactable = false;
        StatusText.text = "PROCESSING";
        StartCoroutine(ApiHandler.Login(UsernameField.text, PwdField.text, delegate() {
          SceneManager.LoadScene("main menu");
        }, delegate(ErrorCode error) {
          LoginButton.interactable = true;
            switch (error)
            {
                case ErrorCode.NETWORK_PROBLEM:
                    NotificationManager.Instance.ShowNotification("No Internet Connection", NotificationType.ERROR);
                    break;
                case ErrorCode.INCORRECT_LOGIN_CREDENTIALS:
                    NotificationManager.Instance.ShowNotification("Invalid Credentials", NotificationType.ERROR);
                    UsernameImage.color = Constants.COLOR_INVALID;
                    PwdImage.color = Constants.COLOR_INVALID;
                    break;
            }
            StatusText.text = DefaultStatusText;
        }));
      }
		}
	}

	public void Register()
	{
		SceneManager.LoadScene("register");
	}

  public void FBLogin()
  {
    LoginButton.interactable = false;
    StatusText.text = "PROCESSING";
    // Called directly rather than as a coroutine. Failure restores the button and the label
    // whatever the error.
    ApiHandler.LoginWithFacebook(delegate() {
      SceneManager.LoadScene("main menu");
    }, delegate {
      LoginButton.interactable = true;
      StatusText.text = DefaultStatusText;
    });
  }

	public void ContinueOffline()
	{
		// Goes to the menu without any server check.
		SceneManager.LoadScene("main menu");
	}

}
