using UnityEngine;

/// <summary>
/// A range of floats set in the inspector, from which random values are drawn.
/// </summary>
[System.Serializable]
public class RangeFloat
{
	public float min;
	public float max;

	public RangeFloat()
	{
	}

	/// <summary>
	/// A random value from min to max.
	/// </summary>
	public float GetRandomVal()
	{
		return Random.Range(this.min, this.max);
	}

	/// <summary>
	/// Copies the bounds of other, so the two do not share an instance.
	/// </summary>
	public void Set(RangeFloat other)
	{
		this.min = other.min;
		this.max = other.max;
	}
}
