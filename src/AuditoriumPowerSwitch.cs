/*
 * Passes AddToCore on to the linked core's AddPower and does nothing when no core is linked.
 */
using UnityEngine;

public class AuditoriumPowerSwitch : BasicObject {

	public AuditoriumPowerCore powerCore;

	void Start ()
	{
		StartBase ();
	}
	
	void Update ()
	{
		if (!UpdateBase ())
			return;
	}

	public void AddToCore ()
	{
		if (powerCore == null)
			return;
		powerCore.AddPower ();
	}
}
