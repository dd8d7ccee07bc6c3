/*
 * Dynamic half of a sector pair: each override passes itself and staticReference to the shared
 * Sector helpers, which choose the halves to reach by InfluenceType.
 */
using UnityEngine;

public class SectorDynamic : Sector
{
	public SectorStatic staticReference;
	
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
		OwnActivate (this, staticReference, type);
	}
	
	
	public override void OwnDeactivate (Sector.InfluenceType type)
	{
		OwnDeactivate (this, staticReference, type);
	}
	
	
	public override void DestroyBasicObject (InfluenceType type)
	{
		DestroyBasicObject (this, staticReference, type);
	}
}
