using UnityEngine;

/// <summary>
/// A range of ints; min and max are kept as given, even when min is above max.
/// </summary>
[System.Serializable]
public class RangeInt
{
	public int min;
	public int max;

	public RangeInt()
	{
	}

	public RangeInt(int min, int max)
	{
		this.min = min;
		this.max = max;
	}

	public void Set(int min, int max)
	{
		this.min = min;
		this.max = max;
	}

	/// <summary>
	/// A random value from min to max, both included: 2 to 4 gives 2, 3 or 4.
	/// </summary>
	public int GetRandomVal()
	{
		return Random.Range(this.min, this.max + 1);
	}
}
