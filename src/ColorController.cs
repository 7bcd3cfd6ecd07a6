/*
 * Keeps the car's paint colors. On wake it swaps the chassis body material for a tinted copy and
 * puts that same copy on each other listed renderer whose body material is not already such a
 * copy, so one color change repaints them all. Paint and the color getters route by part type: to
 * the active wheel, to the chassis renderer's paint materials, or to the parts controller's active
 * part. SetConfig replays saved colors through Paint after making sure that setup has run, and
 * GetConfig writes the chassis colors back out.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class ColorController : TuningSingelton<ColorController>, ITuning
{
    [SerializeField] private Renderer[] _chassisRenderers;

    private PartsController _partsController;

    /// <summary>
    /// Looked up lazily on first use and cached; while the component is missing it stays null and
    /// the lookup is retried next time.
    /// </summary>
    private PartsController PartsControllerInstance
    {
        get
        {
            if (_partsController == null)
                _partsController = gameObject.GetComponent<PartsController>();

            return _partsController;
        }
    }

    private Renderer _chassisRender;

    /// <summary>
    /// Read fresh from CarController on each access; it only tints the body copy during setup.
    /// </summary>
    private Color CarColor => gameObject.GetComponent<CarController>().DefaultColor;

    public Renderer GetChassisRenderer()
    {
        // Single throws unless exactly one listed renderer's object is named Chassis; the result
        // is cached after the first call.
        if (_chassisRender == null)
            _chassisRender = _chassisRenderers.Single(rend => rend.gameObject.name == "Chassis");

        return _chassisRender;
    }

    /// <summary>
    /// Guard flag so setup runs once, whether it is first reached from Awake or from SetConfig.
    /// </summary>
    private bool initialize;

    private void Initialize()
    {
        if (initialize == true)
            return;

        var chassisMaterials = GetChassisRenderer().sharedMaterials;
        var chassisMainMaterial = chassisMaterials.FirstOrDefault(m => m.name.Contains("Car_Body"));
        var chassisMainMaterialIndex = Array.IndexOf(chassisMaterials, chassisMainMaterial);
        // The cloned body material gets a (Hub) suffix, which Paint and the loop below use to tell
        // this car's own copy from the shared asset.
        var hubMaterial = new Material(chassisMainMaterial)
        {
            color = CarColor,
            name = chassisMainMaterial.name + "(Hub)"
        };
        // The edited array must be assigned back, because sharedMaterials hands out a copy of the
        // array and changing its element alone does not change the renderer.
        chassisMaterials[chassisMainMaterialIndex] = hubMaterial;
        GetChassisRenderer().materials = chassisMaterials;

        // The chassis is skipped by the (Hub) check because it already holds the copy, while the
        // other renderers are pointed at that same instance so later color changes show on all of
        // them.
        foreach (var rend in _chassisRenderers)
        {
            var materials = rend.sharedMaterials;
            var material = materials.FirstOrDefault(m => m.name.Contains("Car_Body") && !m.name.Contains("(Hub)"));
            if (material == null)
                continue;

            var materialIndex = Array.IndexOf(materials, material);
            materials[materialIndex] = hubMaterial;
            rend.materials = materials;
        }

        initialize = true;
    }

    private void Awake()
    {
        Initialize();
    }

    public void Paint(PartType partType, int matId, Color color)
    {
        switch (partType)
        {
            case PartType.Wheel:
                WheelController.instance.ActiveWheel.Paint(matId, color);
                return;
            case PartType.Chassis:
                {
                    // matId counts only materials whose names contain Paint, in renderer order;
                    // e.g. with materials [A, B, C] where only A and C contain Paint, matId 1
                    // selects C.
                    var material = GetChassisRenderer().sharedMaterials.Where(m => m.name.Contains("Paint")).ToArray()[matId];
                    // A (Hub) copy belongs to this car and is recolored in place; any other
                    // material is cloned first so the shared asset and other cars using it keep
                    // their color.
                    if (material.name.Contains("(Hub)"))
                    {
                        material.color = color;
                    }
                    else
                    {
                        var materials = GetChassisRenderer().sharedMaterials;
                        var materialIndex = Array.IndexOf(materials, material);
                        material = new Material(material)
                        {
                            color = color,
                            name = material.name + "(Hub)"
                        };
                        materials[materialIndex] = material;
                        GetChassisRenderer().materials = materials;
                    }
                }
                return;
            default:
                // Any other part type is painted by the active part of that type in
                // PartsController.
                PartsControllerInstance.Active(partType).Paint(matId, color);
                return;
        }
    }

    private Material[] GetMaterials(PartType partType)
    {
        switch (partType)
        {
            case PartType.Wheel:
                return WheelController.instance.ActiveWheel.GetMaterials().ToArray();
            case PartType.Chassis:
                return GetChassisRenderer().sharedMaterials.Where(m => m.name.Contains("Paint")).ToArray();
            default:
                return PartsControllerInstance.Active(partType).GetMaterials().ToArray();
        }
    }

    public string GetMaterialName(PartType partType, int matID)
    {
        // Strips the (Hub) and (Instance) markers so the name matches the source material, e.g.
        // Body(Hub) becomes Body.
        return GetMaterials(partType)[matID].name.Replace("(Hub)", "").Replace("(Instance)", "");
    }

    public Color[] GetColors(PartType partType) => GetMaterials(partType).Select(m => m.color).ToArray();
    public Color GetColor(PartType partType, int matID) => GetMaterials(partType)[matID].color;

    #region ITuning

    /// <summary>
    /// Enabling applies a config exactly as SetConfig does.
    /// </summary>
    public void SetEnableConfig(byte saveVersion, byte[] data) => SetConfig(saveVersion, data);

    public void SetConfig(byte saveVersion, byte[] data)
    {
        Initialize();

        var stream = new MemoryStream(data);
        using (BinaryReader reader = new BinaryReader(stream))
        {
            int cnt;

            // Version 1 layout: an int32 chassis color count with three floats per color, then an
            // int32 part count, each part being a name, an int32 color count and three floats per
            // color.
            if (saveVersion == 1)
            {
                cnt = reader.ReadInt32();
                for (int i = 0; i < cnt; i++)
                {
                    var color = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

                    Paint(PartType.Chassis, i, color);
                }
                cnt = reader.ReadInt32();
                for (int i = 0; i < cnt; i++)
                {
                    var name = reader.ReadString();
                    // An unknown name gives no part, yet its colors are still read so the reader
                    // stays aligned for the next entry.
                    var part = PartsControllerInstance.GetPart(name);

                    var partColorCount = reader.ReadInt32();
                    var colors = new Color[partColorCount];
                    for (int j = 0; j < partColorCount; j++)
                    {
                        colors[j] = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                    }

                    if (part != null)
                    {
                        part.Paint(colors);
                        Debug.Log(part.gameObject.name);
                    }
                }
            }
            else
            {
                // Other versions hold only chassis colors: a single count byte, then three bytes
                // per color.
                cnt = reader.ReadByte();
                {
                    for (int i = 0; i < cnt; i++)
                    {
                        // Color32 converts to Color by dividing each byte by 255, so 255 becomes
                        // 1.0 and alpha is fixed at full.
                        var color = new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), 255);
                        Paint(PartType.Chassis, i, color);
                    }
                }
            }
        }

        stream.Close();
    }

    public byte[] GetConfig()
    {
        var stream = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            var chassisColors = GetColors(PartType.Chassis);

            // The count is written as one byte, matching what the non-version-1 branch of
            // SetConfig reads.
            writer.Write((byte)chassisColors.Length);
            foreach (var color in chassisColors)
                Tools.WriteColor(writer, color);
        }
        byte[] data = stream.ToArray();
        stream.Close();
        return data;
    }

    #endregion
}
