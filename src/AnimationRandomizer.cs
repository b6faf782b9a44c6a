using UnityEngine;

public class AnimationRandomizer : MonoBehaviour
{

    public Animator animator;

    // Update is called once per frame
    void Update()
    {
        // The int max is exclusive, so a blink fires about once per 2000 frames.
        var rand = UnityEngine.Random.Range(0, 2000);

        if (rand >= 1999)
        {
            animator.SetTrigger("Blink");
        }

    }
}
