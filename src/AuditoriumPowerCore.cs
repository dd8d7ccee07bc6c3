/*
 * Counts power added by switches, firing shooters on each addition and on reaching the goal.
 */
using UnityEngine;

public class AuditoriumPowerCore : BasicObject {

	public int powerGoal = 4;
	public int powerCurrent;
	public Shooter.Group shootersWhenAddPower;
	public Shooter.Group shootersWhenReachPowerGoal;

	void Start ()
	{
		StartBase ();
	}
	
	void Update ()
	{
		if (!UpdateBase ())
			return;
	}

	public void AddPower ()
	{
		powerCurrent++;
		shootersWhenAddPower.Shoot ();
		// Equality fires the goal shooters once; later additions go past it.
		if (powerCurrent == powerGoal) {
			shootersWhenReachPowerGoal.Shoot ();
		}
	}
}
