/*
 * Holds the main menu scene and the stage scenes in array order, all set in the inspector.
 */
using UnityEngine;

public class SceneSettings : MonoBehaviour
{
	public Scene mainMenu;
	public Scene [] stages;
}
