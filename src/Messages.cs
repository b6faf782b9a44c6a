/*
 * Shows one message at a time: Show removes the previous MessageText, spawns a new one from the
 * prefab under this object and sets its text.
 */
using JetBrains.Annotations;
using UnityEngine;
using Utils;

public class Messages : SingletonMonoBehaviour<Messages> {
    [SerializeField] GameObject MessageText;

    MessageText previous;

    public void Show (string message) {
        if (previous != null) previous.Kill ();
        GameObject go = Instantiate (MessageText);
        go.transform.SetParent (transform);
        previous = go.GetComponent<MessageText>();
        previous.SetText (message);
    }
}
