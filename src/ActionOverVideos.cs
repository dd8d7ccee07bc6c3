/*
 * Calls Play on each video in the play list, then Pause on the pause list, then Stop on the stop
 * list, in that order.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionOverVideos
{
	public Video[] play;
	public Video[] pause;
	public Video[] stop;
	
	// - - -
	
	public void Make()
	{
		foreach (Video video in play)
		{
			video.Play();
		}
		
		foreach (Video video in pause)
		{
			video.Pause();
		}
		
		foreach (Video video in stop)
		{
			video.Stop();
		}
	}	
}
