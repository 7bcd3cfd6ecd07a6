using UnityEngine;

/// <summary>
/// Marks a field shown read-only in the inspector.
/// </summary>
public class ShowOnlyAttribute : PropertyAttribute
{
}
