using UnityEngine;

/// <summary>
/// A bool set in the inspector, or taken from a ValueReferenceBool when one is set.
/// </summary>
[System.Serializable]
public class VarBool
{
	public bool value;
	public ValueReferenceBool reference;

	public bool Get()
	{
		if (this.reference != null)
		{
			return this.reference.value;
		}

		return this.value;
	}
}
