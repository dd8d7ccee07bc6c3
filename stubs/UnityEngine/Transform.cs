// Stand-in for the Unity engine: the transform hierarchy and its maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self,
	}

	public class Transform : Component
	{
		internal Vector3 localPositionValue;
		internal Quaternion localRotationValue = Quaternion.identity;
		internal Vector3 localScaleValue = new Vector3(1, 1, 1);
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		internal Transform Root()
		{
			Transform t = this;
			while (t.parentTransform != null)
			{
				t = t.parentTransform;
			}
			return t;
		}

		public Vector3 localPosition
		{
			get { return this.localPositionValue; }
			set { this.localPositionValue = value; }
		}

		public Vector3 localScale
		{
			get { return this.localScaleValue; }
			set { this.localScaleValue = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return this.localRotationValue.eulerAngles; }
			set { this.localRotationValue = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				return this.parentTransform == null ? this.localScaleValue : Vector3.Scale(this.parentTransform.lossyScale, this.localScaleValue);
			}
		}

		public Quaternion rotation
		{
			get
			{
				return this.parentTransform == null ? this.localRotationValue : this.parentTransform.rotation * this.localRotationValue;
			}
			set
			{
				this.localRotationValue = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value;
			}
		}

		public Vector3 eulerAngles
		{
			get { return this.rotation.eulerAngles; }
			set { this.rotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get
			{
				if (this.parentTransform == null)
				{
					return this.localPositionValue;
				}
				Transform p = this.parentTransform;
				return p.position + p.rotation * Vector3.Scale(p.lossyScale, this.localPositionValue);
			}
			set
			{
				if (this.parentTransform == null)
				{
					this.localPositionValue = value;
					return;
				}
				Transform p = this.parentTransform;
				Vector3 local = Quaternion.Inverse(p.rotation) * (value - p.position);
				Vector3 scale = p.lossyScale;
				this.localPositionValue = new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
			}
		}

		static float Divide(float value, float by)
		{
			return by == 0 ? 0 : value / by;
		}

		public Vector3 forward { get { return this.rotation * Vector3.forwardAxis; } }

		public Vector3 right { get { return this.rotation * Vector3.rightAxis; } }

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return this.parentTransform; }
			set
			{
				if (value == this.parentTransform || (object)value == this)
				{
					return;
				}
				Vector3 worldPosition = this.position;
				Quaternion worldRotation = this.rotation;
				Vector3 worldScale = this.lossyScale;
				if (this.parentTransform != null)
				{
					this.parentTransform.children.Remove(this);
				}
				else
				{
					World.roots.Remove(this.owner);
				}
				this.parentTransform = Object.IsNull(value) ? null : value;
				if (this.parentTransform != null)
				{
					this.parentTransform.children.Add(this);
					Vector3 parentScale = this.parentTransform.lossyScale;
					this.localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				}
				else
				{
					this.localScaleValue = worldScale;
					if (!this.owner.isAsset)
					{
						World.roots.Add(this.owner);
					}
				}
				this.position = worldPosition;
				this.rotation = worldRotation;
			}
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - this.position;
			if (direction != Vector3.zero)
			{
				this.rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			this.position = this.position + (relativeTo == Space.Self ? this.rotation * translation : translation);
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}
	}
}
