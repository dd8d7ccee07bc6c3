using UnityEngine;

/// <summary>
/// Writes its values into the value references that are set: now with Set, every frame while
/// Updating, or once on the next frame with SetOnce, after which it turns itself off.
/// </summary>
public class VariablesModifier : MonoBehaviour
{
	public State state;

	public ValueReferenceInt referenceInt;
	public VarInt valueInt;
	public ValueReferenceFloat referenceFloat;
	public VarFloat valueFloat;
	public ValueReferenceBool referenceBool;
	public VarBool valueBool;

	private bool setOnceOnThisFrame;

	public enum State
	{
		Off,
		Updating,
		SetOnce
	}

	void Update()
	{
		switch (this.state)
		{
			case State.Updating:
				Set();
				break;

			case State.SetOnce:
				// Armed by LateUpdate, so the write waits for the frame after SetOnce was set.
				if (this.setOnceOnThisFrame)
				{
					Set();
					SetState(State.Off);
				}
				break;
		}
	}

	void LateUpdate()
	{
		this.setOnceOnThisFrame = this.state == State.SetOnce;
	}

	public void SetState(State newState)
	{
		this.state = newState;
		this.setOnceOnThisFrame = false;
	}

	/// <summary>
	/// Writes now and leaves the state as it was.
	/// </summary>
	public void Set()
	{
		if (this.referenceInt != null)
		{
			this.referenceInt.value = this.valueInt.Get();
		}

		if (this.referenceFloat != null)
		{
			this.referenceFloat.value = this.valueFloat.Get();
		}

		if (this.referenceBool != null)
		{
			this.referenceBool.value = this.valueBool.Get();
		}
	}
}
