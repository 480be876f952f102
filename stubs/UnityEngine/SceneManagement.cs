// Stand-in for UnityEngine.SceneManagement (not Unity's code): scenes are the host's builders,
// registered by name with Player.AddScene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is built at the end of this frame; an unknown name only logs an error.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (Player.HasScene(sceneName))
            {
                Player.pendingScene = sceneName;
            }
            else
            {
                Debug.LogError($"シーン '{sceneName}' は登録されていません");
            }
        }
    }
}
