using UnityEngine;

/// <summary>
/// An int set in the inspector, or taken from a ValueReferenceInt when one is set.
/// </summary>
[System.Serializable]
public class VarInt
{
	public int value;
	public ValueReferenceInt reference;

	public int Get()
	{
		if (this.reference != null)
		{
			return this.reference.value;
		}

		return this.value;
	}
}
