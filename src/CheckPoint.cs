/*
 * Tells the track when the current car's collider enters this trigger, passing the checkpoint
 * itself.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    public int Id;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == GarageController.CurrentCar.ColliderObject)
            Track.instance.EnterPoint(this);
    }
}
