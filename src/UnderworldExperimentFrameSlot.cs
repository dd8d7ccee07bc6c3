/*
 * Holds the item type that a frame core compares with its goal.
 */
using UnityEngine;
using System;


public class UnderworldExperimentFrameSlot : BasicObject
{
	public Item.Type currentItemType;

	void Start()
	{
		StartBase();
	}

	void Update()
	{
		if(!UpdateBase())
			return;
	}
}
