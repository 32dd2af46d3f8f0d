/*
 * Smoothly turns its transform toward a target rotation built from stored angles. ChangeLook adds
 * the negated vertical delta to pitch and clamps it to minimumY..maximumY, and LateUpdate slerps
 * the local rotation toward the target. Yaw is never changed by the delta.
 */
using UnityEngine;

namespace Mivalix.Controllers
{
	public class MouseLook : MonoBehaviour
	{
		public Quaternion targetRotation;
		public Axis axis = Axis.X_AND_Y;
		public float minimumY = -90f;
		public float maximumY = 90f;
		[HideInInspector]
		public Vector2 angles = Vector2.zero;

		private void Awake()
		{
			angles = transform.localEulerAngles;
			// Euler x above 180 is made negative so the clamp works; for example, 350 becomes -10.
			if (angles.x > 180f)
				angles.x -= 360f;
			targetRotation = transform.localRotation;
		}

		public void ChangeLook(Vector2 delta)
		{
			Vector2 vector;
			vector.x = -delta.y;
			vector.y = 0;
			angles = angles + vector;
			angles.x = Mathf.Clamp(angles.x, minimumY, maximumY);
			if (axis == Axis.Y)
			{
				angles.x = transform.localEulerAngles.x;
			}
			if (axis == Axis.X)
			{
				angles.y = transform.localEulerAngles.y;
			}
			targetRotation = Quaternion.Euler(angles);
		}

		protected void LateUpdate()
		{
			transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, 15f * Time.deltaTime);
		}

		public void Reset()
		{
			angles = Vector2.zero;
			targetRotation = Quaternion.Euler(angles);
		}

		public void Set(Vector3 forward)
		{
			Reset();
			angles.x = -Vector3Extension.Angle(Vector3.ProjectOnPlane(transform.forward, Vector3.up), forward);
			targetRotation = Quaternion.Euler(angles);
		}
	}
}
