/*
 * While checking is on, each frame compares every slot's current item type with its goal; when all
 * match, it fires whenReachGoal once and turns checking off, and an empty slots array counts as
 * complete.
 */
using UnityEngine;
using System;


public class UnderworldExperimentFrameCore : BasicObject
{
	[Serializable]
	public class Slot
	{
		public UnderworldExperimentFrameSlot reference;
		public Item.Type itemGoal;
	}

	public bool checking;
	public Slot[] slots;
	public Shooter.Group whenReachGoal;

	void Start()
	{
		StartBase();
	}

	void Update()
	{
		if(!UpdateBase())
			return;

		if (!checking)
			return;

		bool complete = true;
		foreach(Slot slot in slots)
		{
			if(slot.reference.currentItemType != slot.itemGoal)
			{
				complete = false;
				break;
			}
		}

		if (complete)
		{
			whenReachGoal.Shoot();
			checking = false;
		}
	}
}
