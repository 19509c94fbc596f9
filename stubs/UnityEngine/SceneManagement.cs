// Part of a plain stand-in for the Unity engine: the active scene's root objects (what DontDestroyOnLoad keeps is not among them).
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects() =>
            GameObject.all.Where(g => g && g.transform.parent == null && !g.dontDestroyOnLoad).ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
