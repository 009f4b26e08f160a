/*
 * Shows one pop-up notification at a time and queues any others. ShowNotification builds the
 * pop-up from the prefab on first use and caches its parts in static fields, then colors it by
 * type and fills in the text. If a pop-up is already showing, the request is queued instead.
 * HideNotification runs when the pop-up is clicked or the active scene changes. It clears the
 * flag, then either shows the next queued request or hides the pop-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationManager : Singleton<NotificationManager>
{
    #region Constants
    public const float DURATION_SHORT = 1f;
    public const float DURATION_MEDIUM = 3f;
    public const float DURATION_LONG = 5f;
    /// <summary>
    /// DEFAULT_COLORS is indexed by the numeric value of NotificationType. DEFAULT_ICONS has only
    /// two entries, so any non-INFO type must have the value 0 or 1.
    /// </summary>
    private static readonly Color RED = new Color32(225, 112, 89, 255);
    private static readonly Color GREEN = new Color32(111, 217, 124, 255);
    private static readonly Color GRAY = new Color32(162, 162, 162, 255);
    private static readonly Color[] DEFAULT_COLORS = new Color[] { RED, GREEN, GRAY };
    #endregion

    /// <summary>
    /// Static, so every instance shares the flag and the queue.
    /// </summary>
    private static bool ShowingNotification = false; //To queue notifications
    private static Queue<Notification> Notifications = new Queue<Notification>();

    public GameObject NotificationPrefab;
    private static GameObject NotificationObject;
    private static Text NotificationTitle;
    private static Text NotificationBody;
    private static Image NotificationOutline;
    private static Image NotificationCross;
    private static Image NotificationIcon;
    private static Button NotificationButton;
    private static WaitForSeconds[] Waits;
    private static Sprite[] DEFAULT_ICONS;
    public Sprite Tick;
    public Sprite Cross;

    void Start()
    {
        DEFAULT_ICONS = new Sprite[] { Cross, Tick };
        // Subscribed in Start, so scene changes before Start don't hide anything.
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += OnSceneChanged;
    }

    private void OnSceneChanged(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.Scene arg1)
    {
        HideNotification();
    }


    public void ShowNotification(string Message, NotificationType Type, string Title)
    {
        if (ShowingNotification)
        {
            Notifications.Enqueue(new Notification(Message, Type, Title));
            return;
        }
        ShowingNotification = true;
        #region Initialization
        if (NotificationObject == null)
        {
            // Goes through Instance for the prefab, so the call works whichever instance it is
            // made on.
            NotificationObject = Instantiate(Instance.NotificationPrefab);
            NotificationOutline = NotificationObject.transform.GetChild(1).GetComponent<Image>();
            NotificationIcon = NotificationObject.transform.GetChild(1).GetChild(0).GetComponent<Image>();
            NotificationTitle = NotificationObject.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>();
            NotificationBody = NotificationObject.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<Text>();
            NotificationCross = NotificationObject.transform.GetChild(1).GetChild(2).GetComponent<Image>();
            NotificationButton = NotificationObject.GetComponent<Button>();
            NotificationButton.onClick.AddListener(HideNotification);
        }
        #endregion

        NotificationObject.SetActive(true);
        // Chained assignment gives the cross, body, title and outline the same type color.
        NotificationCross.color = NotificationBody.color = NotificationTitle.color = NotificationOutline.color = DEFAULT_COLORS[(int)Type];
        NotificationBody.text = Message;
        NotificationTitle.text = Title;
        // INFO centers the title and hides the icon; other types left-align it and show the
        // matching icon.
        if (Type == NotificationType.INFO)
        {
            NotificationTitle.alignment = TextAnchor.MiddleCenter;
            NotificationIcon.gameObject.SetActive(false);
        }
        else
        {
            NotificationTitle.alignment = TextAnchor.MiddleLeft;
            NotificationIcon.sprite = DEFAULT_ICONS[(int)Type];
            NotificationIcon.gameObject.SetActive(true);
        }
    }

    public void ShowNotification(string Message, NotificationType Type = NotificationType.ERROR)
    {
        // The title defaults to the enum name of the type.
        ShowNotification(Message, Type, Type.ToString());
    }

    public void BlockOverlay(bool Block)
    {
        // Block true stops click-to-dismiss and hides the cross; false restores both.
        NotificationButton.interactable = !Block;
        NotificationCross.gameObject.SetActive(!Block);
    }

    public void HideNotification()
    {
        ShowingNotification = false;
        // A queued request reuses the pop-up, which stays active, so only its contents change.
        if(Notifications.Count > 0)
        {
            Notification n = Notifications.Dequeue();
            ShowNotification(n.Message, n.Type, n.Title);
        }
        else if(NotificationObject != null)
            NotificationObject.SetActive(false);
    }

    /// <summary>
    /// A request saved in the queue until the current pop-up is hidden.
    /// </summary>
    private class Notification
    {
        public string Message;
        public NotificationType Type;
        public string Title;

        public Notification(string Message, NotificationType Type, string Title)
        {
            this.Message = Message;
            this.Type = Type;
            this.Title = Title;
        }
    }
}
