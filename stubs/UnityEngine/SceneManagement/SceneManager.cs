// Engine stand-in: scene loading through the host's scene builder
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return true; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Application.loadedLevelName }; }
		public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Application.LoadLevelAsync(sceneName); }
	}
}
