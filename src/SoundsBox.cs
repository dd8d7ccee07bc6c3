/*
 * Publishes the last instance to run Start through the static Get accessor.
 */
using UnityEngine;

public class SoundsBox : MonoBehaviour
{
	public static SoundsBox instance;


	public static SoundsBox Get ()
	{
		return instance;
	}

	
	
	void Start ()
	{
		instance = this;
	}
}
