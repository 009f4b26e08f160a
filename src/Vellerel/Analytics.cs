/*
 * Reports page views and score events to a tracking endpoint as GET requests. A scene change,
 * regaining focus, a pause or a quit each picks a new random page-view id and sends a view. A
 * 30-second heartbeat then resends the same view with ping set to 1 until the next view replaces
 * it. Only one heartbeat chain runs, and it is tracked in the static SceneRoutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;

namespace Vellerel
{
    public class Analytics : Singleton<Analytics>
    {
        const string BASE_URL = "https://analytics.example/piwik.php?";
        const short SITE_ID = 1;
        const short REC = 1;
        const string SEPARATOR = "&";
        string SceneId = string.Empty;
        static Coroutine SceneRoutine = null;
        short ping;

        public static class EventCategory
        {
            public const short Core = 0;
        }

        private void Start()
        {
            SceneManager.activeSceneChanged += SceneChanged;
        }
        void SceneChanged(Scene arg0, Scene arg1)
        {
            NewScene(SceneManager.GetActiveScene().name);
        }

        private void NewScene(string SceneName)
        {
            // Each view gets an id between 100000 and 999999. Heartbeats reuse that id, which ties
            // them to the view.
            SceneId = ReferenceManager.random.Next(100000, 999999).ToString();
            StartCoroutine(_SceneChanged(SceneName));
        }

        public void Event(string pv_id, short ping, string message, double score)
        {
            StartCoroutine(_Event(pv_id, ping, message, score));
        }
        /// <summary>
        /// Sends one score event tagged with the active scene. It uses the caller's ping parameter,
        /// not the field.
        /// </summary>
        IEnumerator _Event(string pv_id, short ping,string message,double score)
        {
            WWW www = new WWW(BASE_URL + "res=" + Screen.width + "x" + Screen.height + "&uid=" + ApiHandler.user.ID+"&action_name="+Utils.MyEscapeURL(SceneManager.GetActiveScene().name) + "&url=action_name&pv_id=" + pv_id + "&ping=" + ping + "&e_v=" + score+ "&e_c=Score&e_n=" + Utils.MyEscapeURL(message)+ "&e_a=%220%22&idsite=" + SITE_ID + "&rec=" + REC);
            yield return www;
        }

        void OnApplicationQuit()
        {
            NewScene("quit");
        }
        void OnApplicationPause(bool pause)
        {
            if (pause) NewScene("pause");
        }
        void OnApplicationFocus(bool focus)
        {
            if (focus) NewScene(SceneManager.GetActiveScene().name);
        }

        IEnumerator _SceneChanged(string SceneName)
        {
            // The URL reads ping before it is reset. So a fresh scene report carries 0, and only a
            // heartbeat, which sets 1 first, carries 1.
            WWW www = new WWW(BASE_URL + "res=" + Screen.width + "x" + Screen.height + "&uid=" + ApiHandler.user.ID+"&action_name="+Utils.MyEscapeURL(SceneName) + "&url=action_name&pv_id=" + SceneId + "&ping=" + ping + "&idsite=" + SITE_ID+ "&rec=" + REC);
            ping = 0;
            // Stopping the old heartbeat keeps a single 30-second chain alive per view.
            if(SceneRoutine != null)
            {
                StopCoroutine(SceneRoutine);
            }
            SceneRoutine = StartCoroutine(PingScene());
            yield return www;
        }

        IEnumerator PingScene()
        {
            yield return new WaitForSeconds(30);
            ping = 1;
            // This is cleared before restarting so that the next _SceneChanged does not stop this
            // routine while it is still running.
            SceneRoutine = null;
            StartCoroutine(_SceneChanged(SceneManager.GetActiveScene().name));
        }
    }
}
