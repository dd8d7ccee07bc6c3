/*
 * Keeps a list of goals, each with an on flag, actions and shooters; Work runs the actions and
 * fires the shooters of every goal that is on, and Set and Get give the save code index-based
 * access to the flags.
 */
using UnityEngine;


[System.Serializable]
public class GoalManager : MonoBehaviour
{
	private static GoalManager instance = null;
	
	public Goal[] goals;

	[System.Serializable]
	public class Goal
	{
		public string name = string.Empty;
		public bool on = false;
		public ActionsGroup actions;
		public Shooter.Group shooters;
		
		public void CheckWork()
		{
			if (!this.on)
			{
				return;
			}
			
			this.actions.Make();
			this.shooters.Shoot();
		}
	}
	
	public static void Set(int id, bool on)
	{
		if (instance == null)
		{
			return;
		}
		
		instance.SetMember(id, on);
	}
	
	public static Goal[] Get()
	{
		if (instance == null)
		{
			return null;
		}
		
		return instance.goals;
	}
	
	public static void Work()
	{
		if (instance == null)
		{
			return;
		}
		
		instance.WorkMember();
	}
	
	void Start()
	{
		instance = this;
	}
	
	public void SetMember(int id, bool on)
	{
		// id indexes the goals array directly, so it must lie within the goal list.
		this.goals[id].on = on;
	}
	
	public void WorkMember()
	{
		foreach (Goal goal in this.goals)
		{
			goal.CheckWork();
		}
	}
}
