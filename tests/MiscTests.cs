/*
 * Covers smaller features: scene, ping and event hits sent by Analytics, blurring a byte buffer
 * and a screenshot, a Letter option tile, ReferenceManager's sprites and colours file, and a
 * RotateEternally rotator.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vellerel;
using Xunit;

public class MiscTests : GameTest
{
    [Fact]
    public void AnalyticsSendsSceneHitsPingsAndEvents()
    {
        int start = Host.Server.Hits.Count;
        Load("color switch shop");
        string hit = Host.Server.Hits.Last();
        Assert.Contains("action_name=color%20switch%20shop&", hit);
        // The page-view id is taken from the scene hit, so the later ping can be checked against
        // that same id.
        string pv = hit.Split('&').Single(p => p.StartsWith("pv_id="));
        // One frame past 1800 frames is enough for a ping hit to be sent.
        Frames(30 * 60 + 1);
        Assert.Contains("&" + pv + "&ping=1&", Host.Server.Hits.Last());

        Engine.Send("OnApplicationPause", true); Frames();
        Assert.Contains("action_name=pause&", Host.Server.Hits.Last());
        Engine.Send("OnApplicationFocus", true); Frames();
        Assert.Contains("action_name=color%20switch%20shop&", Host.Server.Hits.Last());
        Engine.Send("OnApplicationQuit"); Frames();
        Assert.Contains("action_name=quit&", Host.Server.Hits.Last());

        Analytics.Instance.Event("77", 0, "Big win", 42); Frames();
        // The event's arguments come out as pv_id, ping=0, e_v and e_n, with the category Score.
        Assert.Contains("&pv_id=77&ping=0&e_v=42&e_c=Score&e_n=Big%20win&", Host.Server.Hits.Last());
    }

    [Fact]
    public void GaussBlurSpreadsOneBrightPixel()
    {
        byte[] source = new byte[15 * 15];
        // A single white pixel at the centre (7, 7) of a 15 by 15 image is blurred with radius 1.
        source[7 * 15 + 7] = 255;
        byte[] target = new byte[source.Length];
        GaussianBlur.gaussBlur_4(source, ref target, 15, 15, 1);
        Assert.InRange(target[7 * 15 + 7], 1, 254);
        Assert.True(target[7 * 15 + 8] > 0);
        // The blur spreads the centre pixel into its neighbour but not as far as the corner.
        Assert.Equal(0, target[0]);
    }

    [Fact]
    public void TheScreenIsShotAndBlurred()
    {
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        camera.Picture = new Color32[Screen.width * Screen.height];
        // The marked pixel is at row 32, column 18, in row-major order.
        camera.Picture[32 * Screen.width + 18] = new Color32(255, 255, 255, 255);
        Assert.Equal(255, GaussianBlur.GetScreenShot().texture.GetPixels32()[32 * Screen.width + 18].r);
        // Taking the screenshot must leave no render texture active.
        Assert.Null(RenderTexture.active);

        Sprite blurred = null;
        ScoreManager.Instance.StartCoroutine(GaussianBlur.GetScreenBlurred(s => blurred = s));
        // The blurred sprite arrives through the callback after some frames, so the loop checks
        // for up to 600 frames with short sleeps.
        for (int i = 0; i < 600 && blurred == null; i++)
        {
            Frames();
            System.Threading.Thread.Sleep(5);
        }
        Assert.Equal(Screen.width, blurred.rect.width);
        Color32 centre = blurred.texture.GetPixels32()[32 * Screen.width + 18];
        // The white pixel comes back dimmed but not black, which shows the blur was applied.
        Assert.InRange(centre.r, 1, 254);
    }

    [Fact]
    public void ALetterTileHidesWhenGuessedAndReturnsWhenReset()
    {
        GameObject option = new GameObject("Option");
        new GameObject("Label").AddComponent<Text>().transform.SetParent(option.transform);
        Letter letter = new Letter('q', option);
        // The Letter writes its character into the Text of the option's first child.
        Assert.Equal("q", option.transform.GetChild(0).GetComponent<Text>().text);
        letter.SetGuessedLetter(new GameObject("Guess"));
        Assert.False(option.activeSelf);
        letter.ResetGuessedLetter();
        Assert.True(option.activeSelf);
    }

    [Fact]
    public void ReferenceManagerLoadsTheIconsAndWritesTheColours()
    {
        Assert.Equal(7, ReferenceManager.Instance.sprites.Length);
        ReferenceManager.Instance.WriteColors();
        // WriteColors writes one line to Colors.txt for each entry in Colors.
        Assert.Equal(ReferenceManager.Colors.Length, File.ReadAllLines("Colors.txt").Length);
    }

    [Fact]
    public void RotateEternallyTurnsFiveDegreesAFrame()
    {
        GameObject spinner = new GameObject("Spinner");
        spinner.AddComponent<RotateEternally>();
        Frames(3);
        // Three frames at 5 degrees a frame give 15 degrees.
        Assert.Equal(15, spinner.transform.localEulerAngles.z);
    }
}
