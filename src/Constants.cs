using UnityEngine;

public static class Constants
{
    public static readonly Color COLOR_LOCKED = new Color32(90, 90, 90, 255);
    public static readonly Color COLOR_NOT_SELECTED = new Color32(255, 255, 255, 255);
    public static readonly Color COLOR_SELECTED = new Color32(255, 215, 0, 255);
    public static readonly Color COLOR_VALID = new Color32(111, 217, 124, 255);
    public static readonly Color COLOR_INVALID = new Color32(225, 112, 89, 255);
}
