/*
 * Reports each trigger or collision contact to Track.instance as a checkpoint entry, but only for
 * cars whose controller has PhotonCar false.
 */
using UnityEngine;

public class CheckPointDetector : MonoBehaviour {
    private RCC_CarControllerV3 _carController;

    private void Awake() {
        // Searched on this object and its parents.
        _carController = GetComponentInParent<RCC_CarControllerV3>();
    }

    private void OnTriggerEnter(Collider other) {
        if (_carController.PhotonCar == false) {
            Track.instance.EnterPoint(other.GetComponent<CheckPoint>());
        }
    }

    private void OnCollisionEnter(Collision other) {
        if (_carController.PhotonCar == false) {
            Track.instance.EnterPoint(other.gameObject.GetComponent<CheckPoint>());
        }
    }
}
