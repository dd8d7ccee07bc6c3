/*
 * Holds a single inspector-set depth value, masksDepth, defaulting to 128.
 */
using UnityEngine;

public class CamerasSettings : MonoBehaviour
{
	public int masksDepth = 128;
}
