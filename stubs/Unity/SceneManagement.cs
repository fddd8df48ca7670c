// Stand-in for UnityEngine.SceneManagement (Unity engine): Scene and LoadScene handed to the host at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // The host's EngineHost.SceneLoader rebuilds the scene at the end of the current frame.
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
