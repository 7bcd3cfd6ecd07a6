/*
 * Plate mount data: an ID, a side and a flag; Active is true only while the object is active in
 * the hierarchy.
 */
using UnityEngine;

public class NumberPlace : MonoBehaviour
{
	public enum Side
	{
		Front,
		Back,
	}

    public int ID;

    public NumberPlace.Side PlaceSide;

    public bool PartParrent;

    public bool Active()
    {
        return gameObject.activeInHierarchy;
    }
}
