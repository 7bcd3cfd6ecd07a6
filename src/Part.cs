using System.Linq;
using UnityEngine;

/// <summary>
/// A car part. ID is unique on its car; its paintable materials are those named "Paint".
/// </summary>
public class Part : MonoBehaviour
{
    public PartType Type;
    public byte ID;
    public bool ChassisColor;
    public bool stockPart;

    public Material[] GetMaterials()
    {
        return GetComponentInChildren<Renderer>(true).materials.Where(m => m.name.Contains("Paint")).ToArray();
    }

    public void Paint(int matId, Color color)
    {
        GetMaterials()[matId].color = color;
    }

    public void Paint(Color[] colors)
    {
        var materials = GetMaterials();
        for (int i = 0; i < colors.Length; i++)
            materials[i].color = colors[i];
    }
}
