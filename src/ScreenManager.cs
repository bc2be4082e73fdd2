using UnityEngine.SceneManagement;

public class ScreenManager
{
    public static ScreenManager Instance { get; } = new ScreenManager();

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
