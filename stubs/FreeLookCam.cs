// Stand-in of the Standard Assets free-look camera rig as this game changed it, written from its
// callers in GameManager: the rig follows a target's position (and, for the board's watch point, its
// rotation) over several frames, and turns about the vertical when asked.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
	public class FreeLookCam : MonoBehaviour
	{
		public float m_TurnSpeed = 1.5f;
		public float m_MoveSpeed = 5f;
		private Transform target = null;
		private bool moveToTarget = false;
		private bool turnToTarget = false;

		// Follows the target's position; null leaves the rig where it is.
		public void SetTarget(Transform newTarget)
		{
			SetTarget(newTarget, true, false);
		}

		public void SetTarget(Transform newTarget, bool followPosition, bool followRotation)
		{
			target = newTarget;
			moveToTarget = followPosition;
			turnToTarget = followRotation;
		}

		public bool isStillFollowTargetPosition()
		{
			return target != null && moveToTarget && transform.position != target.position;
		}

		public bool isStillFollowTargetRotation(bool inverted)
		{
			return target != null && turnToTarget && Quaternion.Angle(transform.rotation, target.rotation) > 0.1f;
		}

		public void HandleRotationMovement(float x, float y)
		{
			if (isActiveAndEnabled)
			{
				transform.Rotate(Vector3.up, x * m_TurnSpeed);
			}
		}

		// Faces the rig along +z, or along -z for the far side.
		public void ResetRotation(bool inverted)
		{
			transform.localRotation = Quaternion.Euler(0, inverted ? 180f : 0f, 0);
		}

		private void Update()
		{
			float share = Mathf.Clamp(Time.deltaTime * m_MoveSpeed, 0, 1);
			if (isStillFollowTargetPosition())
			{
				Vector3 toTarget = target.position - transform.position;
				transform.position = toTarget.magnitude < 0.05f ? target.position : transform.position + toTarget * share;
			}
			if (isStillFollowTargetRotation(false))
			{
				bool close = Quaternion.Angle(transform.rotation, target.rotation) < 0.5f;
				transform.rotation = close ? target.rotation : Quaternion.Slerp(transform.rotation, target.rotation, share);
			}
		}
	}
}
