// Stand-in for the UnityEditor namespaces that PlayerSceneCheck imports: one placeholder type each.
namespace UnityEditor
{
    public static class EditorBuildSettings { }
}

namespace UnityEditor.SceneManagement
{
    public static class EditorSceneManager { }
}
