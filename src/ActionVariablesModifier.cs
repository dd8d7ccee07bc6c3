/*
 * Applies one chosen Change to every listed VariablesModifierGroup and then to every listed
 * VariablesModifier, using the same mapping for both. A change can set a state, call Set once, or
 * call Set and then set a state. None skips everything, and groups are always handled before
 * single modifiers.
 */
using UnityEngine;

// - - - - - - - - - - - - - - - -

[System.Serializable]
public class ActionVariablesModifier
{
	public VariablesModifierGroup[] variablesModifierGroups;
	public VariablesModifier[] variablesModifiers;
	public Change change;
	
	// - - -
	
	public void Make()
	{
		if (change != Change.None)
		{
			foreach (VariablesModifierGroup variablesModifierGroup in variablesModifierGroups)
			{
				switch (change)
				{
					// TurnOff and TurnOnUpdate only switch the state and make no Set call.
					case Change.TurnOff:
						variablesModifierGroup.SetState(VariablesModifier.State.Off);
						break;

					case Change.TurnOnUpdate:
						variablesModifierGroup.SetState(VariablesModifier.State.Updating);
						break;

					case Change.SetOnceNow:
						variablesModifierGroup.Set();
						break;

					// Set is called before the switch to Off, so the one-time Set still happens.
					case Change.SetOnceNowAndTurnOff:
						variablesModifierGroup.Set();
						variablesModifierGroup.SetState(VariablesModifier.State.Off);
						break;

					case Change.SetOnceNowAndContinueUpdating:
						variablesModifierGroup.Set();
						variablesModifierGroup.SetState(VariablesModifier.State.Updating);
						break;

					// Only the state changes here, so unlike the SetOnceNow cases, Set is not
					// called directly.
					case Change.SetOnceOnNextFrameAndTurnOff:
						variablesModifierGroup.SetState(VariablesModifier.State.SetOnce);
						break;
				}
			}

			// This is the same mapping as above for single modifiers, so both switches must be
			// kept in step when a Change value is added.
			foreach (VariablesModifier variablesModifier in variablesModifiers)
			{
				switch (change)
				{
					case Change.TurnOff:
						variablesModifier.SetState(VariablesModifier.State.Off);
						break;

					case Change.TurnOnUpdate:
						variablesModifier.SetState(VariablesModifier.State.Updating);
						break;

					case Change.SetOnceNow:
						variablesModifier.Set();
						break;

					case Change.SetOnceNowAndTurnOff:
						variablesModifier.Set();
						variablesModifier.SetState(VariablesModifier.State.Off);
						break;

					case Change.SetOnceNowAndContinueUpdating:
						variablesModifier.Set();
						variablesModifier.SetState(VariablesModifier.State.Updating);
						break;

					case Change.SetOnceOnNextFrameAndTurnOff:
						variablesModifier.SetState(VariablesModifier.State.SetOnce);
						break;
				}
			}
		}
	}
	
	// - - -
	
	public enum Change
	{
		/// <summary>
		/// None is the enum's zero value, so a field left untouched makes Make do nothing.
		/// </summary>
		None,
		TurnOff,
		TurnOnUpdate,
		SetOnceNow,
		SetOnceNowAndTurnOff,
		SetOnceNowAndContinueUpdating,
		SetOnceOnNextFrameAndTurnOff
	}
}
