using UnityEngine;

/// <summary>
/// Only the type of ActionMakeGlobalChange.nextSceneToLoadIfChange, which nothing reads; the
/// scene to load is given as a Scene.
/// </summary>
public class LoaderSceneToLoad : MonoBehaviour
{
}
