using UnityEngine;


public class TriggerCounter : Trigger {
	
	[System.Serializable]
	public class WhenReachPoints {
		public int[] points;
		public bool reset;
		
		public ActionsGroup actionsWhenReachPoints;
		public Shooter.Group shootersWhenReachPoints;
		
		public WhenReachPoints () {
		}
		
		/// <summary>
		/// Matches the exact value only, so a jump past a listed point never fires it. Returns that
		/// entry's reset flag on the first match.
		/// </summary>
		public bool Check (int newPoint) {
			
			foreach (int point in points) {
				
				if (newPoint != point) {
					continue;
				}
				
				actionsWhenReachPoints.Make();
				shootersWhenReachPoints.Shoot();
				
				return reset;
			}
			
			return false;
		}
	}
	
	
	public int pointsToReach = 1;
	public int pointsCurrent;
	
	
	public bool resetWhenReachPoints;
	
	public ActionsGroup ifAddPointsAndNotReachActions;
	public Shooter.Group ifAddPointsAndNotReachShooters;
	
	public WhenReachPoints[] whenReachPoints;
	
	
	
	void Start () {
		
		StartTriggerBase();
	}
	
	void Update () {
		
		if (! UpdateTriggerBase()) {
			return;
		}
		
		
		if (! checking) {
			return;
		}
		
		
		// Only a reached target is worked here, as the other triggers do; the points entries
		// would otherwise fire again on every frame that the count rests on one of them.
		if (Check()) {
			CheckAndWorkAll();
		}
	}
	
	
	/// <summary>
	/// Reset is applied after every WhenReachPoints entry has seen the same pointsCurrent. Example:
	/// with pointsToReach 3 and points {3}, reaching 3 fires both the main work and that entry
	/// before the zero.
	/// </summary>
	bool CheckAndWorkAll () {
		
		bool result;
		bool reset = false;
		
		if (Check()) {
			
			// While the game is not playing nothing is worked or reset, so that a later Update or
			// checked add fires it.
			if (workOnlyIfGameIsPlaying && !GameController.IsPlaying()) {
				return true;
			}
			
			CheckAndWork();
			
			if (resetWhenReachPoints) {
				reset = true;
			}
			
			result = true;
		}
		else {
			result = false;
		}
		
		
		foreach (WhenReachPoints whenReachPoints in whenReachPoints) {
			
			bool resetThis = whenReachPoints.Check(pointsCurrent);
			
			if (resetThis) {
				reset = true;
			}
		}
		
		if (reset) {
			pointsCurrent = 0;
		}
		
		return result;
	}
	
	
	public override bool Check () {
		
		if (pointsCurrent >= pointsToReach) {
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Points are added even when check is false, so a later Update can still fire the counter.
	/// </summary>
	public void AddPoints (int points, bool check) {
		
		pointsCurrent += points;
		
		if (! check) {
			return;
		}
		
		
		bool checkAndWork = CheckAndWorkAll();
		
		// The not-reached actions run only when the add was checked and the total is still below
		// pointsToReach.
		if (! checkAndWork) {
			ifAddPointsAndNotReachActions.Make();
			ifAddPointsAndNotReachShooters.Shoot();
		}
	}
}
