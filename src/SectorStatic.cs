/*
 * Static half of a sector pair: each override passes dynamicReference and itself to the shared
 * Sector helpers, which choose the halves to reach by InfluenceType.
 */
using UnityEngine;

public class SectorStatic : Sector
{
	public SectorDynamic dynamicReference;
	
	void Start ()
	{
		StartSector ();
	}
	
	
	void Update ()
	{
		if (!UpdateSector ())
		{
			return;
		}
	}
	
	
	public override void OwnActivate (Sector.InfluenceType type)
	{
		OwnActivate (dynamicReference, this, type);
	}
	
	
	public override void OwnDeactivate (Sector.InfluenceType type)
	{
		OwnDeactivate (dynamicReference, this, type);
	}
	
	
	public override void DestroyBasicObject (InfluenceType type)
	{
		DestroyBasicObject (dynamicReference, this, type);
	}
}
