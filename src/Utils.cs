using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Utils
{
    // Follows the child indices from parent down, e.g. GetChild(t, 2, 1) is t.GetChild(2).GetChild(1).
    public static Transform GetChild(Transform parent, params int[] indices)
    {
        foreach (int i in indices)
        {
            parent = parent.GetChild(i);
        }
        return parent;
    }

    public static void HookButton(Button button, UnityAction action)
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);
    }

    // 3 to 20 letters, digits or underscores.
    public static bool ValidateUsername(string username)
    {
        return username != null && Regex.IsMatch(username, "^[A-Za-z0-9_]{3,20}$");
    }

    public static bool ValidatePwd(string pwd)
    {
        return pwd != null && pwd.Length >= 6;
    }

    public static string MyEscapeURL(string url)
    {
        return Uri.EscapeDataString(url ?? string.Empty);
    }

    public static T GetDeserialized<T>(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return default(T);
        }
        return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(key));
    }
}
