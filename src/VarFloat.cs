using UnityEngine;

/// <summary>
/// A float set in the inspector, or taken from a ValueReferenceFloat when one is set.
/// </summary>
[System.Serializable]
public class VarFloat
{
	public float value;
	public ValueReferenceFloat reference;

	public float Get()
	{
		if (this.reference != null)
		{
			return this.reference.value;
		}

		return this.value;
	}
}
