using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The parts bought for a car and their paint. The parts installed at creation come with the car.
/// </summary>
public class PartPurchaser : ITuning
{
    private readonly PartsController _partsController;
    private readonly List<Part> _purchased;

    public static PartPurchaser instance => GarageController.CurrentCar.GetController<PartPurchaser>();

    public PartPurchaser(PartsController partsController)
    {
        _partsController = partsController;
        _purchased = partsController.GetActive().ToList();
    }

    public bool Purchased(Part part)
    {
        return _purchased.Contains(part);
    }

    public void SetEnableConfig(byte saveVersion, byte[] data) => SetConfig(saveVersion, data);

    /// <summary>
    /// A count byte, then per bought part an id byte, a colour-count byte and R,G,B bytes per
    /// colour (the layout SaveConverter.RemoveUnusedParts reads).
    /// </summary>
    public void SetConfig(byte saveVersion, byte[] data)
    {
        _purchased.Clear();
        using (var reader = new BinaryReader(new MemoryStream(data)))
        {
            int count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                var part = _partsController.GetPart(reader.ReadByte());
                var colors = new Color[reader.ReadByte()];
                for (int j = 0; j < colors.Length; j++)
                    colors[j] = new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), 255);
                part.Paint(colors);
                _purchased.Add(part);
            }
        }
    }

    public byte[] GetConfig()
    {
        var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write((byte)_purchased.Count);
            foreach (var part in _purchased)
            {
                var materials = part.GetMaterials();
                writer.Write(part.ID);
                writer.Write((byte)materials.Length);
                foreach (var material in materials)
                    Tools.WriteColor(writer, material.color);
            }
        }
        return stream.ToArray();
    }
}
