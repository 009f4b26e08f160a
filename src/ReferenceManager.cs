/*
 * Scene singleton holding shared prefabs, the shop sprites loaded from the Resources "icons"
 * folder in Start, random generators and a fixed color palette. WriteColors writes the palette to
 * a text file.
 */
using System;
using UnityEngine;
using System.IO;

public class ReferenceManager : Singleton<ReferenceManager>
{
    public GameObject Prefab2048Tile;
    public GameObject PrefabColorSwitchRow;
    public GameObject PrefabColorSwitchItem;
    public Sprite[] sprites;
    /// <summary>
    /// Seeded with the current millisecond (0 to 999), so there are at most 1000 distinct seeds.
    /// The static random is reseeded the same way in Start.
    /// </summary>
    public System.Random Rand = new System.Random(DateTime.Now.Millisecond);
    public static System.Random random = new System.Random();
    public static Color32[] Colors = new Color32[]
    {
            new Color32(255, 255, 255, 255), new Color32(255, 255, 176, 255), new Color32(255, 255, 128, 255),
            new Color32(236, 200, 76, 255), new Color32(255, 165, 0, 255), new Color32(255, 125, 0, 255),
            new Color32(251, 78, 78, 255), new Color32(248, 58, 99, 255), new Color32(251, 206, 177, 255),
            new Color32(240, 92, 151, 255), new Color32(255, 215, 0, 255), new Color32(245, 180, 255, 255),
            new Color32(255, 47, 249, 255), new Color32(169, 255, 173, 255), new Color32(86, 255, 86, 255),
            new Color32(0, 188, 0, 255), new Color32(101, 101, 101, 255)
    };      

    void Start()
    {
        sprites = Resources.LoadAll<Sprite>("icons");
        random = new System.Random(DateTime.Now.Millisecond);
    }

    public void WriteColors()
    {
        using (StreamWriter sw = new StreamWriter("Colors.txt", false)) 
        for (int i = 0; i < Colors.Length; i++)
        {
            // Writes each color's r, g, b, a as one line. The file is overwritten (append is
            // false) and its path is relative to the working directory.
            sw.WriteLine("= new Color32(" + Colors[i].r + "," + Colors[i].g + "," + Colors[i].b + "," + Colors[i].a + ")");
        }

    }
}
