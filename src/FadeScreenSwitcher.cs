using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeScreenSwitcher : Singleton<FadeScreenSwitcher>
{
    public Image FadeImage;
    public float Duration = 0.5f;

    // The black screen fades away, showing the scene that is loading.
    public void FadeIn()
    {
        StartCoroutine(_FadeIn());
    }

    IEnumerator _FadeIn()
    {
        FadeImage.gameObject.SetActive(true);
        for (float t = 0; t < Duration; t += Time.deltaTime)
        {
            FadeImage.color = new Color(0, 0, 0, 1 - t / Duration);
            yield return null;
        }
        FadeImage.gameObject.SetActive(false);
    }
}
