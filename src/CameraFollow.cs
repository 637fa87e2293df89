using UnityEngine;

/// <summary>
/// Keeps the main camera at its placement in the scene, which is its offset from a target at the
/// origin, from the target it is given. The shake is CameraShake's: this moves the rest position
/// that CameraShake jitters around.
/// </summary>
public class CameraFollow : CameraShake
{
	public Transform t;
	public bool initialized;
	Vector3 offset;

	/// <summary>
	/// The offset is taken only while not initialized; GameManager.GoToMainMenu clears the flag so
	/// the next run takes it afresh.
	/// </summary>
	public void SetTarget(Transform target)
	{
		t = target;
		if (!initialized)
		{
			offset = camTransform.position;
			initialized = true;
		}
	}

	// FixedUpdate runs before CameraShake.Update, so the shake is drawn around the followed position.
	void FixedUpdate()
	{
		if (initialized && t != null)
		{
			camTransform.position = t.position + offset;
			Init();
		}
	}
}
