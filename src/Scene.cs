using UnityEngine;

/// <summary>
/// A stage or menu: its id in the game's data and the name of its Unity scene. Scenes are
/// templates; the only live copy is the one LevelManager leaves for Loader right before it opens
/// the loader scene, so a copy that wakes keeps itself through that load and hands itself to
/// Loader.
/// </summary>
public class Scene : MonoBehaviour
{
	public int id;
	public string sceneName;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Loader.SetSceneToLoad(this);
	}
}
