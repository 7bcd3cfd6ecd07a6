/*
 * Lists five axle settings as enum values; Camber, the first, is zero and the default.
 */
using UnityEngine;

public enum AxleParameter
{
	Camber,
	Height,
	Force,
	Damp,
	Offset
}
