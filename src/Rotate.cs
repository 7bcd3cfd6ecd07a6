/*
 * Three rotation states; None is zero, so default(Rotate) gives None.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public enum Rotate
{
	None,
	Left,
	Right
}
