/*
 * When on, Check applies a fixed batch of scene changes in order: enabling and disabling
 * colliders, showing and hiding renderers, light states, light impulses, particle emission and
 * panel content. Each collider and renderer pair takes single components plus Transforms whose
 * whole hierarchy is affected. Off steps follow on steps, so a collider, renderer, light or
 * particle system listed on both sides ends off. Nested classes hold the panel and light impulse
 * settings and carry their own Work or Make.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionsOverScenary
{
	public bool on;
	public Collider[] turnOnCollisions;
	public Transform[] turnOnCollisionsRecursive;
	public Collider[] turnOffCollisions;
	public Transform[] turnOffCollisionsRecursive;
	public Renderer[] showRenderers;
	public Transform[] showRenderersRecursive;
	public Renderer[] hideRenderers;
	public Transform[] hideRenderersRecursive;
	public LightObject[] turnOnLights;
	public LightObject[] turnOffLights;
	public TurnOnLightImpulse[] turnOnLightImpulses;
	public TurnOffLightImpulse[] turnOffLightImpulses;
	public ParticleSystem[] turnOnParticleSystems;
	public ParticleSystem[] turnOffParticleSystems;
	public PanelContentChangeState[] changePanelsContentState;
	public PanelContentChangeTo[] changePanelsContentTo;
	
	// - - -
	
	public void Check()
	{
		if (!on)
		{
			return;
		}
		
		// Every slot in these arrays is dereferenced, so each one must be assigned.
		for (int n = 0; n < turnOnCollisions.Length; n++)
		{
			turnOnCollisions[n].enabled = true;
		}	
		
		for (int n = 0; n < turnOnCollisionsRecursive.Length; n++)
		{
			// Passing true to GetComponentsInChildren includes inactive objects and the root
			// Transform's own colliders.
			Collider[] collisions = turnOnCollisionsRecursive[n].GetComponentsInChildren<Collider>(true);
			
			foreach (Collider collision in collisions)
			{
				collision.enabled = true;
			}
		}	
		
		for (int n = 0; n < turnOffCollisions.Length; n++)
		{
			turnOffCollisions[n].enabled = false;
		}	
		
		for (int n = 0; n < turnOffCollisionsRecursive.Length; n++)
		{
			Collider[] collisions = turnOffCollisionsRecursive[n].GetComponentsInChildren<Collider>(true);
			
			foreach (Collider collision in collisions)
			{
				collision.enabled = false;
			}
		}	
		
		for (int n = 0; n < showRenderers.Length; n++)
		{
			showRenderers[n].enabled = true;
		}	
		
		for (int n = 0; n < showRenderersRecursive.Length; n++)
		{
			// This is the same hierarchy search as for colliders, including inactive children and
			// the root itself.
			Renderer[] renderers = showRenderersRecursive[n].GetComponentsInChildren<Renderer>(true);
			
			foreach (Renderer renderer in renderers)
			{
				renderer.enabled = true;
			}
		}	
		
		for (int n = 0; n < hideRenderers.Length; n++)
		{
			hideRenderers[n].enabled = false;
		}	
		
		for (int n = 0; n < hideRenderersRecursive.Length; n++)
		{
			Renderer[] renderers = hideRenderersRecursive[n].GetComponentsInChildren<Renderer>(true);
			
			foreach (Renderer renderer in renderers)
			{
				renderer.enabled = false;
			}
		}	
		
		for (int n = 0; n < turnOnLights.Length; n++)
		{
			// Only the shining field is written here.
			turnOnLights[n].shining = LightObject.ShiningType.On;
		}	
		
		for (int n = 0; n < turnOffLights.Length; n++)
		{
			turnOffLights[n].shining = LightObject.ShiningType.Off;
		}	
		
		// Each impulse action picks its call from its own speedType, and all turn-on impulses run
		// before any turn-off ones.
		for (int n = 0; n < turnOnLightImpulses.Length; n++)
		{
			turnOnLightImpulses[n].Make();
		}	
		
		for (int n = 0; n < turnOffLightImpulses.Length; n++)
		{
			turnOffLightImpulses[n].Make();
		}	
		
		for (int n = 0; n < turnOnParticleSystems.Length; n++)
		{
			// enableEmission only starts or stops new emission, and particles already alive keep
			// going.
			turnOnParticleSystems[n].enableEmission = true;
		}
		
		for (int n = 0; n < turnOffParticleSystems.Length; n++)
		{
			turnOffParticleSystems[n].enableEmission = false;
		}
		
		// State changes run before index changes, so a panel in both lists gets
		// ChangeContentCurrentState first and then ChangeContentTo.
		for (int n = 0; n < changePanelsContentState.Length; n++)
		{
			changePanelsContentState[n].Work();
		}
		
		for (int n = 0; n < changePanelsContentTo.Length; n++)
		{
			changePanelsContentTo[n].Work();
		}
	}
	
	// CLASSES ------------------------------
	
	[System.Serializable]
	public class PanelContentChange
	{
		/// <summary>
		/// This is the panel list shared by the two panel actions below.
		/// </summary>
		public Panel[] panels;
	}
	
	// - - -
	
	[System.Serializable]
	public class PanelContentChangeState : PanelContentChange
	{
		/// <summary>
		/// Passed unchanged to every panel's ChangeContentCurrentState.
		/// </summary>
		public bool toOn;
		
		// - - -
		
		public void Work()
		{
			for (int n = 0; n < panels.Length; n++)
			{
				panels[n].ChangeContentCurrentState(toOn);
			}
		}
	}
	
	// - - -
	
	[System.Serializable]
	public class PanelContentChangeTo : PanelContentChange
	{
		/// <summary>
		/// The content index given to every panel's ChangeContentTo, with its valid range decided
		/// by Panel.
		/// </summary>
		public int index;
		
		// - - -
		
		public void Work()
		{
			for (int n = 0; n < panels.Length; n++)
			{
				panels[n].ChangeContentTo(index);
			}
		}
	}
	
	// - - -
	
	[System.Serializable]
	public class ActionLightImpulse
	{
		public LightImpulse[] lightImpulses;
		/// <summary>
		/// Chooses which LightImpulse call the subclasses make for every listed impulse.
		/// </summary>
		public SpeedType speedType;
		/// <summary>
		/// Read only in the SetSpecific case.
		/// </summary>
		public float speedSpecific = 5;
		
		// - - -
		
		public virtual void Make(){}
		
		// - - -
		
		public enum SpeedType { UseCurrent, SetNow, SetSpecific }
	}
	
	// - - -
	
	[System.Serializable]
	public class TurnOnLightImpulse : ActionLightImpulse
	{
		/// <summary>
		/// Every listed impulse gets the same turn-on call, so mixing speeds needs separate
		/// entries.
		/// </summary>
		public override void Make()
		{
			foreach (LightImpulse lightImpulse in lightImpulses)
			{
				switch (speedType)
				{
					case SpeedType.UseCurrent:
						lightImpulse.TurnOn();
						break;

					case SpeedType.SetNow:
						lightImpulse.TurnOnNow();
						break;
						
					case SpeedType.SetSpecific:
						lightImpulse.TurnOn(speedSpecific);
						break;
				}
			}
		}
	}
	
	// - - -
	
	[System.Serializable]
	public class TurnOffLightImpulse : ActionLightImpulse
	{
		/// <summary>
		/// This mirrors TurnOnLightImpulse with the turn-off calls, so every listed impulse gets
		/// the same one.
		/// </summary>
		public override void Make()
		{
			foreach (LightImpulse lightImpulse in lightImpulses)
			{
				switch (speedType)
				{
					case SpeedType.UseCurrent:
						lightImpulse.TurnOff();
						break;
						
					case SpeedType.SetNow:
						lightImpulse.TurnOffNow();
						break;
						
					case SpeedType.SetSpecific:
						lightImpulse.TurnOff(speedSpecific);
						break;
				}
			}
		}
	}
}
