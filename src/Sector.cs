/*
 * Base for paired sector objects that fire a one-shot set of actions and shooters on activation,
 * and that forward activation, deactivation and destruction to a dynamic half, a static half, or
 * both. InfluenceType picks which halves a call reaches: Static skips the dynamic half, Dynamic
 * skips the static half, and DynamicAndStatic reaches both; null halves are skipped.
 */
using UnityEngine;

public class Sector : BasicObject
{
	public ActionsGroup whenActivatesActions;
	public Shooter.Group whenActivatesShooters;
	public bool hasBeenActivated;
	
	
	public enum InfluenceType
	{
		Dynamic,
		Static,
		DynamicAndStatic
	}
	
	
	protected void StartSector ()
	{
		StartBase ();
		
		CheckActivation ();
	}
	
	
	protected bool UpdateSector ()
	{
		if (!UpdateBase ())
		{
			return false;
		}
		
		CheckActivation ();
		
		return true;
	}
	
	
	/// <summary>
	/// Called from StartSector, every UpdateSector and OwnActivate, so the one-shot actions already
	/// fire at Start unless hasBeenActivated was set beforehand; after that this returns at once.
	/// </summary>
	void CheckActivation ()
	{
		if (hasBeenActivated)
		{
			return;
		}
		
		whenActivatesActions.Make ();
		
		whenActivatesShooters.Shoot ();
		
		hasBeenActivated = true;
	}
	
	
	protected void OwnActivate (SectorDynamic sectorDynamic, SectorStatic sectorStatic, Sector.InfluenceType type) 
	{
		if (type != InfluenceType.Static && sectorDynamic != null)
		{
			sectorDynamic.OwnActivate ();
		}
		
		if (type != InfluenceType.Dynamic && sectorStatic != null)
		{
			sectorStatic.OwnActivate ();
		}
		
		CheckActivation ();
	}
	
	
	protected void OwnDeactivate (SectorDynamic sectorDynamic, SectorStatic sectorStatic, Sector.InfluenceType type) 
	{
		if (type != InfluenceType.Static && sectorDynamic != null)
		{
			sectorDynamic.OwnDeactivate ();
		}
		
		if (type != InfluenceType.Dynamic && sectorStatic != null)
		{
			sectorStatic.OwnDeactivate ();
		}
	}
	
	
	protected void DestroyBasicObject (SectorDynamic sectorDynamic, SectorStatic sectorStatic, Sector.InfluenceType type) 
	{
		if (type != InfluenceType.Static && sectorDynamic != null)
		{
			sectorDynamic.DestroyBasicObject ();
		}
		
		if (type != InfluenceType.Dynamic && sectorStatic != null)
		{
			sectorStatic.DestroyBasicObject ();
		}
	}
	
	
	public virtual void OwnActivate (Sector.InfluenceType type) {}
	
	
	public virtual void OwnDeactivate (Sector.InfluenceType type) {}
	
	
	public virtual void DestroyBasicObject (Sector.InfluenceType type) {}
}
