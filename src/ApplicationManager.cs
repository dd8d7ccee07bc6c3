using UnityEngine;

/// <summary>
/// The application's state: playing until Quit is called.
/// </summary>
public class ApplicationManager : MonoBehaviour
{
	private static bool quitting;

	/// <summary>
	/// False once Quit is called, so game updates and painting stop at once.
	/// </summary>
	public static bool Playing()
	{
		return !quitting;
	}

	public static void Quit()
	{
		quitting = true;

		Application.Quit();
	}
}
