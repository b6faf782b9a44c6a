/*
 * Softly damps a Rigidbody2D each physics step instead of clamping it.
 */
using UnityEngine;

public class LimitVelocity : MonoBehaviour
{
	private Rigidbody2D rigidbody;
	
	[SerializeField] private float maxVelocity;

	private void Start ()
	{
		rigidbody = GetComponent<Rigidbody2D>();
	}
	
	private void FixedUpdate ()
	{
		if (rigidbody.velocity.magnitude > maxVelocity)
		{
			// Cuts 1% per step while above maxVelocity, so speed can exceed the limit for several
			// steps.
			rigidbody.velocity *= 0.99f;
		}

		// Rigidbody2D angular velocity is in degrees per second, so the threshold is two turns a
		// second.
		if (Mathf.Abs(rigidbody.angularVelocity) > 360 * 2)
		{
			rigidbody.angularVelocity *= 0.95f;
		}
	}
}
