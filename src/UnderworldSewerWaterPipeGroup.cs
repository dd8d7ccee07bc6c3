/*
 * Forwards TurnOn and TurnOff to every UnderworldSewerWaterPipe under this object, including
 * inactive ones, looking them up again on each call. The test flags trigger these from the
 * inspector and reset themselves.
 */
using UnityEngine;

public class UnderworldSewerWaterPipeGroup : BasicObject
{
	public bool testTurnOn;
	public bool testTurnOff;

	void Start()
	{
		StartBase();
	}

	void Update()
	{
		if(!UpdateBase())
			return;

		if (testTurnOn)
		{
			TurnOn();
			testTurnOn = false;
		}

		if (testTurnOff)
        {
			TurnOff();
			testTurnOff = false;
        }
	}

	UnderworldSewerWaterPipe[] GetPipes()
    {
		return GetComponentsInChildren<UnderworldSewerWaterPipe>(true);
	}

	public void TurnOn()
	{
		UnderworldSewerWaterPipe[] pipes = GetPipes();
		foreach (UnderworldSewerWaterPipe pipe in pipes)
        {
			pipe.TurnOn();
        }
	}

	public void TurnOff()
	{
		UnderworldSewerWaterPipe[] pipes = GetPipes();
		foreach (UnderworldSewerWaterPipe pipe in pipes)
		{
			pipe.TurnOff();
		}
	}
}
