using UnityEngine;

namespace TanksMP
{
	/// <summary>
	///     Keeps the camera at its offset from the target; the mask covers the view while shown.
	/// </summary>
	public class FollowTarget : MonoBehaviour
	{
		public Transform target;
		public Vector3 offset;
		public GameObject mask;

		void Update()
		{
			if (target == null) return;

			transform.position = target.position + offset;
		}

		public void HideMask(bool hide)
		{
			mask.SetActive(!hide);
		}
	}
}
