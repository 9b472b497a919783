/*
 * Keeps the camera on a target in x and y at its own depth. It snaps there at start and whenever
 * either axis is more than 16 units off, and otherwise eases toward the target by the smoothing
 * fraction each fixed step.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
	public Transform target;
	public float smoothing;

	public void Start()
	{
		transform.position = new Vector3(target.position.x, target.position.y, this.transform.position.z);
	}

	void FixedUpdate()
	{
		//camera movement
		if(transform.position != target.position)
		{
			if(Mathf.Abs(transform.position.x - target.position.x) > 16 || Mathf.Abs(transform.position.y - target.position.y) > 16) transform.position = new Vector3(target.position.x, target.position.y, this.transform.position.z);

			Vector3 targetPos = new Vector3(target.position.x, target.position.y, this.transform.position.z);
			// With smoothing 0.1, each step closes a tenth of the remaining gap.
			transform.position = Vector3.Lerp(transform.position, targetPos, smoothing);
		}
	}
}
