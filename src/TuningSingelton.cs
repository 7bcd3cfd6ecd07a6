/*
 * On first access, gets the T controller from the current garage car and caches it, fetching it
 * again once the cached one is destroyed.
 */
using UnityEngine;

public class TuningSingelton<T> : MonoBehaviour where T: MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
                _instance = GarageController.CurrentCar.GetController<T>();

            return _instance;
        }
    }
}
