using UnityEngine;

/// <summary>
/// Unity serializes these as integers, so reordering changes saved settings.
/// </summary>
public enum AxleParametr
{
	Camber,
	Height,
	Force,
	Damp,
	Offset
}
