// Stand-in for Unity's UnityEngine.Application and SceneManagement (only imported by the scripts): scenes have no content, loading one records its name.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static string loadedLevelName { get { return EngineLoop.activeScene; } }
        public static void LoadLevel(string name) { EngineLoop.LoadScene(name, false); }
        public static void LoadLevelAdditive(string name) { EngineLoop.LoadScene(name, true); }
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get { return EngineLoop.InternetReachability; } }
        public static string dataPath { get { return Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory); } }
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                // Unlike Unity, which derives this path from company and product names, the stub
                // uses UNITY_PERSISTENT_DATA_PATH or a "game" folder in local app data.
                return string.IsNullOrEmpty(env) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game") : env;
            }
        }

        public static void OpenURL(string url)
        {
            // Recorded and logged only; Unity opens the URL.
            EngineLoop.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
            Debug.Log("Application.Quit");
            foreach (MonoBehaviour mb in EngineLoop.behaviours.ToArray())
                if (mb) Messages.Call(mb, "OnApplicationQuit");
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Unused by the scripts, which only import the namespace; a namespace needs a type to exist.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineLoop.LoadScene(sceneName, false); }
    }
}
