/*
 * Captures the main camera's view and blurs it by running three box blurs on each color channel,
 * which approximates a Gaussian, then returns a Sprite. GetScreenBlurred renders and reads the
 * pixels on the main thread and starts a worker thread. The worker splits the channels and blurs
 * them into the static R1, G1 and B1 arrays. CallCallback waits until the worker sets
 * ProcessingFinished, then writes the pixels back and calls the callback. All of this state is
 * static and shared between the coroutine and the thread. GetScreenShot does the same capture
 * without blurring.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using UnityEngine.Events;
using System;

public class GaussianBlur : MonoBehaviour
{
    /// <summary>
    /// Written by the worker thread and polled by CallCallback's WaitUntil.
    /// </summary>
    private static bool ProcessingFinished = false;
    private static Sprite Result;
    private static int width;
    private static int height;
    private static Texture2D tex;
    private static byte[] R1;
    private static byte[] G1;
    private static byte[] B1;

    public static IEnumerator GetScreenBlurred(UnityAction<Sprite> Callback)
    {
        ProcessingFinished = false;
        width = Screen.width;
        height = Screen.height;
        // The camera renders into rt; its targetTexture and RenderTexture.active are reset
        // afterwards so rendering goes to the screen again.
        RenderTexture rt = new RenderTexture(width, height, 24);
        Camera.main.targetTexture = rt;
        tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        Camera.main.Render();
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        int _width = tex.width;
        int _height = tex.height;
        // Pixels are copied out on the main thread before the worker starts, because Unity's
        // texture API must be called from the main thread.
        Color32[] rgb = tex.GetPixels32();
        new Thread(() =>
        {
            byte[] R = new byte[_width * _height];
            byte[] G = new byte[_width * _height];
            byte[] B = new byte[_width * _height];
            R1 = new byte[_width * _height];
            G1 = new byte[_width * _height];
            B1 = new byte[_width * _height];

            for (int i = 0; i < R.Length; i++)
            {
                R[i] = rgb[i].r;
                G[i] = rgb[i].g;
                B[i] = rgb[i].b;
            }

            // Radius 5 is passed as the sigma for boxesForGauss.
            gaussBlur_4(R, ref R1, width, height, 5);
            gaussBlur_4(G, ref G1, width, height, 5);
            gaussBlur_4(B, ref B1, width, height, 5);
            ProcessingFinished = true;
        }).Start();
        yield return CallCallback(Callback);
    }

    static IEnumerator CallCallback(UnityAction<Sprite> callback)
    {
        yield return new WaitUntil(() => ProcessingFinished);
        // k walks the arrays in the same row order as GetPixels32, bottom row first, so pixel (j,
        // i) gets element i × width + j.
        for (int i = 0, k = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                tex.SetPixel(j, i, new Color32(R1[k], G1[k], B1[k], 255));
                k++;
            }
        }
        tex.Apply();
        Result = Sprite.Create(tex, new Rect(0.0f, 0.0f, width, height), new Vector2(0.5f, 0.5f), 100.0f);
        callback(Result);
    }

    static public void gaussBlur_4(byte[] SourceChannel, ref byte[] TargetChannel, int w, int h, int r)
    {
        // For r = 5 the box sizes are 9, 9 and 11, giving pass radii 4, 4 and 5; see
        // boxesForGauss.
        List<double> bxs = boxesForGauss(r, 3);
        // The two buffers swap roles on each pass. The result ends up in TargetChannel, and
        // SourceChannel is overwritten as scratch.
        boxBlur_4(SourceChannel, TargetChannel, w, h, (bxs[0] - 1) / 2);
        boxBlur_4(TargetChannel, SourceChannel, w, h, (bxs[1] - 1) / 2);
        boxBlur_4(SourceChannel, TargetChannel, w, h, (bxs[2] - 1) / 2);
    }

    static void boxBlur_4(byte[] SourceChannel, byte[] TargetChannel, int w, int h, double r)
    {
        // Copies the source, then the horizontal pass writes into SourceChannel and the vertical
        // pass writes the final result into TargetChannel.
        for (int i = 0; i < SourceChannel.Length; i++) TargetChannel[i] = SourceChannel[i];
        boxBlurH_4(TargetChannel, SourceChannel, w, h, r);
        boxBlurT_4(SourceChannel, TargetChannel, w, h, r);
    }

    static void boxBlurH_4(byte[] SourceChannel, byte[] TargetChannel, int w, int h, double r)
    {
        // 1 / (2r + 1) is the window width; r = 4 gives 1/9.
        double iarr = 1.0 / (r + r + 1.0);
        for (int i = 0; i < h; i++)
        {
            int ti = i * w;
            int li = ti;
            int ri = ti + (int)r;
            // Edges are padded by repeating the row's first value (fv) on the left and its last
            // value (lv) on the right.
            double fv = SourceChannel[ti];
            double lv = SourceChannel[ti + w - 1];
            // The first window is r + 1 copies of fv plus the first r pixels, which centres it on
            // pixel 0.
            double val = (r + 1) * fv;
            for (int j = 0; j < r; j++) val += SourceChannel[ti + j];
            // There are three phases: the left edge, where fv drops out of the window; the middle,
            // where the window slides; and the right edge, where lv enters. Each output costs one
            // add and one subtract on the running sum.
            for (double j = 0; j <= r; j++)
            {
                val += SourceChannel[ri++] - fv;
                TargetChannel[ti++] = (byte)Math.Round(val * iarr);
            }
            for (double j = r + 1; j < w - r; j++)
            {
                val += SourceChannel[ri++] - SourceChannel[li++];
                TargetChannel[ti++] = (byte)Math.Round(val * iarr);
            }
            for (double j = w - r; j < w; j++)
            {
                val += lv - SourceChannel[li++];
                TargetChannel[ti++] = (byte)Math.Round(val * iarr);
            }
        }
    }

    /// <summary>
    /// Same three-phase running sum as boxBlurH_4, but down each column with a stride of w.
    /// </summary>
    static void boxBlurT_4(byte[] SourceChannel, byte[] TargetChannel, int w, int h, double r)
    {
        double iarr = 1.0 / (r + r + 1.0);
        for (int i = 0; i < w; i++)
        {
            int ti = i;
            int li = ti;
            // ri starts r rows below the top of the column.
            int ri = (int)(ti + r * w);
            double fv = SourceChannel[ti];
            double lv = SourceChannel[ti + w * (h - 1)];
            double val = (r + 1) * fv;
            for (int j = 0; j < r; j++) val += SourceChannel[ti + j * w];
            for (double j = 0; j <= r; j++)
            {
                val += SourceChannel[ri] - fv;
                TargetChannel[ti] = (byte)Math.Round(val * iarr);
                ri += w; ti += w;
            }
            for (double j = r + 1; j < h - r; j++)
            {
                val += SourceChannel[ri] - SourceChannel[li];
                TargetChannel[ti] = (byte)Math.Round(val * iarr);
                li += w; ri += w; ti += w;
            }
            for (double j = h - r; j < h; j++)
            {
                val += lv - SourceChannel[li];
                TargetChannel[ti] = (byte)Math.Round(val * iarr);
                li += w; ti += w;
            }
        }
    }

    /// <summary>
    /// Computes the widths of n box filters whose cascade approximates a Gaussian with this sigma.
    /// The first m get the odd width wl and the rest get wl + 2. For sigma 5 and n 3: wIdeal = √101
    /// ≈ 10.05, wl = 9, mIdeal = −60 / −40 = 1.5, which Math.Round makes 2, so the widths are 9, 9,
    /// 11.
    /// </summary>
    static List<double> boxesForGauss(double sigma, double n)
    {
        double wIdeal = Math.Sqrt((12 * sigma * sigma / n) + 1);
        double wl = Math.Floor(wIdeal);
        if (wl % 2 == 0) wl--;
        double wu = wl + 2;
        double mIdeal = (12 * sigma * sigma - n * wl * wl - 4 * n * wl - 3 * n) / (-4 * wl - 4);
        double m = Math.Round(mIdeal);
        List<double> sizes = new List<double>();
        for (int i = 0; i < n; i++) sizes.Add(i < m ? wl : wu);
        return sizes;
    }

    /// <summary>
    /// Same camera capture as GetScreenBlurred, applied directly to a new texture with no blurring.
    /// </summary>
    public static Sprite GetScreenShot()
    {
        int width = Screen.width;
        int height = Screen.height;
        RenderTexture rt = new RenderTexture(width, height, 24);
        Camera.main.targetTexture = rt;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        Camera.main.Render();
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        return Sprite.Create(tex, new Rect(0.0f, 0.0f, width, height), new Vector2(0.5f, 0.5f), 100.0f);
    }
}
