/*
 * Loads the start menu scene by name when GoHome is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ColorSwitchTutorialSceneManager : MonoBehaviour
{
    public void GoHome()
    {
        SceneManager.LoadScene("_1_StartMenuSceneOne");
    }
}
