/*
 * Declares a state machine behaviour with no overridden callbacks.
 */
using UnityEngine;

public class AnimationRandomizerTest : StateMachineBehaviour {
}
