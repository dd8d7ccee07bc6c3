using UnityEngine;

/// <summary>
/// Sits in the loader scene and opens the scene whose copy LevelManager left, then destroys that
/// copy. IsWorking is true from the loader's start until the loaded scene replaces it, so the
/// stage waits for it before its first start.
/// </summary>
public class Loader : MonoBehaviour
{
	/// <summary>
	/// The Unity scene that holds the loader.
	/// </summary>
	public static string sceneName = "Loader";

	private static Loader instance;
	private static Scene sceneToLoad;

	public static bool IsWorking()
	{
		return instance != null;
	}

	/// <summary>
	/// Called by the copy of the scene to load when it wakes.
	/// </summary>
	public static void SetSceneToLoad(Scene scene)
	{
		sceneToLoad = scene;
	}

	void Start()
	{
		// The loader is not kept through the load, so it is gone, and IsWorking false, once the new
		// scene runs.
		instance = this;

		Application.LoadLevel(sceneToLoad.sceneName);

		Destroy(sceneToLoad.gameObject);
		sceneToLoad = null;
	}
}
