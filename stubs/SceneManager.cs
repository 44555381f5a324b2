// Stand-in for the Unity engine's SceneManager: a load happens at the end of the frame, when the
// host destroys every object that is not kept and builds the named scene from its table.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name;
}

public static class SceneManager
{
    public static Scene GetActiveScene() => new Scene { name = Engine._activeScene };

    public static void LoadSceneAsync(string sceneName)
    {
        Engine._pendingScene = sceneName;
    }
}
