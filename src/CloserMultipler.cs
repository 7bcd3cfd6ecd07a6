/*
 * Raises ToCloser with true when a Barrier-tagged collider enters this trigger and false when it
 * leaves.
 */
using System;
using UnityEngine;

public class CloserMultipler : MonoBehaviour {
    public Action<bool> ToCloser;

    private void OnTriggerEnter(Collider other) {
        if (!other.CompareTag("Barrier")) return;
        if (ToCloser != null)
            ToCloser(true);
    }

    private void OnTriggerExit(Collider other) {
        if (!other.CompareTag("Barrier")) return;
        if (ToCloser != null)
            ToCloser(false);
    }
}
