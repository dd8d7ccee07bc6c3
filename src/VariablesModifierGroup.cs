using UnityEngine;

/// <summary>
/// Passes each call on to all of its modifiers.
/// </summary>
public class VariablesModifierGroup : MonoBehaviour
{
	public VariablesModifier[] modifiers;

	public void SetState(VariablesModifier.State newState)
	{
		foreach (VariablesModifier modifier in this.modifiers)
		{
			modifier.SetState(newState);
		}
	}

	public void Set()
	{
		foreach (VariablesModifier modifier in this.modifiers)
		{
			modifier.Set();
		}
	}
}
