// The host's part: what the engine does at run time. It builds in code the objects that each scene
// would hold (scenes and prefabs are engine files), wires the buttons as the scenes would, runs the
// frames and prints the screen.
using System;
using System.Linq;
using System.Text;
using Server;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vellerel;

public static class Host
{
    public static GameServer Server;

    // The server stand-in (unless STUB_SERVER is set), the managers kept across scenes, then the scene.
    public static void Start(string scene = "login")
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STUB_SERVER")))
        {
            Server = GameServer.Start();
            Environment.SetEnvironmentVariable("STUB_SERVER", Server.Url);
            Console.WriteLine("server stand-in at " + Server.Url);
        }
        Engine.BuildScene = Build;
        Script<NotificationManager>("NotificationManager", m =>
        {
            m.NotificationPrefab = Engine.Prefab("Notification");
            m.NotificationPrefab.AddComponent<Button>();
            Add<Image>("Shade", m.NotificationPrefab.transform).color = new Color(0, 0, 0, 0.5f);
            Transform box = Add<Image>("Outline", m.NotificationPrefab.transform).transform;
            Add<Image>("Icon", box);
            Transform texts = Obj("Texts", box).transform;
            Add<Text>("Title", texts);
            Add<Text>("Body", texts);
            Add<Image>("Close", box);
            m.Tick = Icon("Tick");
            m.Cross = Icon("Cross");
        });
        Script<AdManager>("AdManager", m => { });
        Script<Analytics>("Analytics", m => { });
        Script<ReferenceManager>("ReferenceManager", m =>
        {
            m.PrefabColorSwitchRow = Engine.Prefab("Row");
            GameObject item = m.PrefabColorSwitchItem = Engine.Prefab("Item");
            item.AddComponent<Button>();
            Obj("Frame", item.transform);
            Add<Image>("Color", item.transform);
            Button buy = Add<Button>("Buy", item.transform);
            buy.gameObject.AddComponent<Image>();
            buy.gameObject.AddComponent<Animator>().enabled = false;
            Add<Text>("Price", buy.transform);
            Add<Image>("Lock", buy.transform);
        });
        Script<ScoreManager>("ScoreManager", m => { });
        Script<SoundManager>("SoundManager", m =>
        {
            m.Jackpot = Add<AudioSource>("Jackpot", m.transform);
            m.Reward = Add<AudioSource>("Reward", m.transform);
            m.WheelSpin = Add<AudioSource>("WheelSpin", m.transform);
        });
        Script<FadeScreenSwitcher>("FadeScreenSwitcher", m => m.FadeImage = Add<Image>("Fade", m.transform, false));
        foreach (GameObject go in Engine.RootObjects) UnityEngine.Object.DontDestroyOnLoad(go);
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    // The objects of a scene; scenes that this code does not hold load empty.
    static void Build(string scene)
    {
        switch (scene)
        {
            case "login":
                Script<LoginSceneManager>("Login", m =>
                {
                    m.UsernameField = Add<InputField>("Username", m.transform);
                    m.UsernameImage = m.UsernameField.gameObject.AddComponent<Image>();
                    m.PwdField = Add<InputField>("Password", m.transform);
                    m.PwdImage = m.PwdField.gameObject.AddComponent<Image>();
                    m.LoginButton = Btn("Login", m.transform, m.Login);
                    m.StatusText = Label("Status", m.LoginButton.transform, "LOGIN");
                    Btn("Facebook", m.transform, m.FBLogin);
                    Btn("Register", m.transform, m.Register);
                    Btn("Offline", m.transform, m.ContinueOffline);
                });
                break;
            case "daily bonus":
                Script<DailyBonus>("DailyBonus", d =>
                {
                    d.Wheel = Add<Image>("Wheel", d.transform).transform;
                    d.Arrow = Add<Image>("Arrow", d.transform).transform;
                    d.Spin2 = Label("Spin2", d.Wheel, "SPIN").gameObject;
                    d.Stop2 = Label("Stop2", d.Wheel, "STOP", false).gameObject;
                    d.SpinStopButton = Btn("Spin", d.transform, d.Spin);
                    d.Spin1 = Label("Spin1", d.SpinStopButton.transform, "SPIN").gameObject;
                    d.Stop1 = Label("Stop1", d.SpinStopButton.transform, "STOP", false).gameObject;
                    d.Score = Obj("Score", d.transform, false);
                    d.ScoreText = Label("ScoreText", d.Score.transform, "");
                    d.Jackpot = Label("Jackpot", d.transform, "JACKPOT!", false).gameObject;
                    Btn("Back", d.transform, d.GoBack);
                });
                break;
            case "color switch shop":
                Script<ColorSwitchShopSceneManager>("Shop", s =>
                {
                    s.ScoreText = Label("Coins", s.transform, "");
                    s.ScrollViewContent = Obj("Content", s.transform).transform;
                    Btn("Back", s.transform, s.GoBack);
                });
                break;
            case "color switch tutorial":
                Script<ColorSwitchTutorialSceneManager>("Tutorial", t => Btn("Home", t.transform, t.GoHome));
                break;
            case "briefcases":
                Script<IAPManager>("Briefcases", m =>
                {
                    m.BriefcaseParent = Obj("Cases", m.transform).transform;
                    for (int i = 0; i < 4; i++)
                    {
                        int n = i;
                        Transform body = Obj("Body", Btn("Briefcase", m.BriefcaseParent, () => m.BuyBriefcase(n)).transform).transform;
                        Obj("Shadow", body);
                        Obj("Handle", body);
                        Obj("Tag", body);
                        Transform box = Add<Animator>("Case", body).transform;
                        Obj("Base", box);
                        Add<Image>("Lid", box).sprite = Icon("Closed");
                        Transform light = Add<Image>("Light", box).transform;
                        light.gameObject.AddComponent<Animator>();
                        Add<Image>("Shine", light);
                    }
                    Label("Title", m.BriefcaseParent, "BRIEFCASES");
                    m.Ribbon = Engine.Prefab("Ribbon");
                    m.Ribbon.AddComponent<Image>();
                    m.Overlay = Add<Image>("Overlay", m.transform).gameObject;
                    m.CoinBooster = Btn("CoinBooster", m.transform, m.BuyCoinBooster);
                });
                break;
        }
    }

    // A command of the player's; false once the game quits.
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "load":
                SceneManager.LoadScene(rest);
                break;
            case "type":
                string[] field = rest.Split(' ', 2);
                Find<InputField>(field[0]).text = field.Length > 1 ? field[1] : "";
                break;
            case "press":
                string[] button = rest.Split(' ');
                if (!Find<Button>(button[0], button.Length > 1 ? int.Parse(button[1]) : 1).Press()) Console.WriteLine("(cannot be pressed)");
                break;
            case "wait":
                for (int i = 1; i < float.Parse(rest) * 60; i++) Engine.Frame();
                break;
            case "pause":
                Engine.Send("OnApplicationPause", true);
                break;
            case "focus":
                Engine.Send("OnApplicationFocus", true);
                break;
            case "quit":
                Engine.Send("OnApplicationQuit");
                Engine.Frame();
                return false;
            default:
                Console.WriteLine("commands: load SCENE, type FIELD TEXT, press BUTTON [N], wait SECONDS, pause, focus, quit");
                return true;
        }
        Engine.Frame();
        Console.Write(Show());
        return true;
    }

    // The N-th (from 1) active object of that name holding a T.
    public static T Find<T>(string name, int n = 1)
    {
        return Engine.All().Where(g => g.activeInHierarchy && g.name == name).Select(g => g.GetComponent<T>()).Where(c => c != null).ElementAt(n - 1);
    }

    // The scene's name and each visible text, input field, button and image.
    public static string Show()
    {
        StringBuilder screen = new StringBuilder("[" + SceneManager.GetActiveScene().name + "]\n");
        foreach (GameObject go in Engine.All().Where(g => g.activeInHierarchy))
        {
            StringBuilder line = new StringBuilder();
            Text text = go.GetComponent<Text>();
            InputField input = go.GetComponent<InputField>();
            Button button = go.GetComponent<Button>();
            Image image = go.GetComponent<Image>();
            if (text != null && text.enabled) line.Append(" text \"" + text.text + "\"" + Colour(text));
            if (input != null) line.Append(" input \"" + input.text + "\"");
            if (button != null && button.enabled) line.Append(button.interactable ? " button" : " button (cannot be pressed)");
            if (image != null && image.enabled) line.Append(" image" + Colour(image) + (image.sprite != null ? " " + image.sprite.name : ""));
            if (go.transform.localEulerAngles.z != 0) line.Append(" angle " + go.transform.localEulerAngles.z.ToString("0.#"));
            if (line.Length > 0) screen.Append("  " + go.name + ":" + line + "\n");
        }
        return screen.ToString();
    }

    // A colour that is not the default white.
    static string Colour(Graphic graphic)
    {
        string colour = graphic.color.ToString();
        return colour == "(255,255,255,255)" ? "" : " " + colour;
    }

    // A script's object: its fields are set before it wakes, as a scene's are.
    static T Script<T>(string name, Action<T> init) where T : MonoBehaviour
    {
        GameObject go = Obj(name, null, false);
        T script = go.AddComponent<T>();
        init(script);
        go.SetActive(true);
        return script;
    }

    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text, bool active = true)
    {
        Text label = Add<Text>(name, parent, active);
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        Button button = Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    static Sprite Icon(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100);
        sprite.name = name;
        return sprite;
    }
}
