/*
 * Trigger whose Check passes as soon as any one condition passes, so an empty list never passes;
 * Update polls it while checking is on.
 */
using UnityEngine;

public class TriggerCondition : Trigger
{
	public TriggerConditionIndividual[] conditions;
	
	
	void Start ()
	{
		StartTriggerBase ();
	}
	
	
	void Update ()
	{
		if (!UpdateTriggerBase ())
		{
			return;
		}
		
		if (!checking)
		{
			return;
		}
		
		CheckAndWork ();
	}
	
	
	public override bool Check ()
	{
		for (int i = 0; i < conditions.Length; i ++)
		{
			if (conditions[i].Check ())
			{
				return true;
			}
		}
		
		return false;
	}
}
