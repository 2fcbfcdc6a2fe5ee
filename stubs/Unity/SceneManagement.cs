// Stand-in for UnityEngine.SceneManagement (the Unity engine's scenes): there are no scenes here; the code only
// names the namespace.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
