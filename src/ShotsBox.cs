/*
 * Publishes the last instance to run Start through Get; Shot uses it as the default parent.
 */
using UnityEngine;

public class ShotsBox : MonoBehaviour
{
	public static ShotsBox instance;


	public static ShotsBox Get ()
	{
		return instance;
	}

	
	
	void Start ()
	{
		instance = this;
	}
}
