using UnityEngine;


public class AnimationStartShift : MonoBehaviour
{
	public Animator animator;

	protected virtual void Start()
	{
		// A random start point, 0–1 inclusive, keeps instances out of sync.
		animator.ForceStateNormalizedTime(Random.Range(0f, 1f));
	}


	// Update is called once per frame
	void Update()
	{

	}
}
