using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The car's parts (Part components in its children) and the installed one of each type. At
/// creation the installed parts are the active ones; they are kept in a list because merging the
/// car deactivates the part objects.
/// </summary>
public class PartsController : TuningSingelton<PartsController>, ITuning
{
    private Part[] _parts;
    private readonly List<Part> _installed = new List<Part>();

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        if (_parts != null)
            return;
        _parts = GetComponentsInChildren<Part>(true);
        _installed.AddRange(_parts.Where(p => p.gameObject.activeSelf));
    }

    public IEnumerable<Part> GetActive()
    {
        Initialize();
        return _installed;
    }

    public Part Active(PartType type)
    {
        Initialize();
        return _installed.FirstOrDefault(p => p.Type == type);
    }

    public Part GetPart(string name)
    {
        Initialize();
        return _parts.FirstOrDefault(p => p.gameObject.name == name);
    }

    public Part GetPart(byte id)
    {
        Initialize();
        return _parts.FirstOrDefault(p => p.ID == id);
    }

    public bool Installed(Part part)
    {
        Initialize();
        return _installed.Contains(part);
    }

    private void Install(Part part)
    {
        foreach (var other in _parts.Where(p => p.Type == part.Type))
            other.gameObject.SetActive(other == part);
        _installed.RemoveAll(p => p.Type == part.Type);
        _installed.Add(part);
    }

    public void SetEnableConfig(byte saveVersion, byte[] data) => SetConfig(saveVersion, data);

    /// <summary>
    /// A count byte, then a type byte and a part id byte per installed part.
    /// </summary>
    public void SetConfig(byte saveVersion, byte[] data)
    {
        Initialize();
        using (var reader = new BinaryReader(new MemoryStream(data)))
        {
            int count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                var type = (PartType)reader.ReadByte();
                var id = reader.ReadByte();
                Install(_parts.First(p => p.Type == type && p.ID == id));
            }
        }
    }

    public byte[] GetConfig()
    {
        Initialize();
        var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write((byte)_installed.Count);
            foreach (var part in _installed)
            {
                writer.Write((byte)part.Type);
                writer.Write(part.ID);
            }
        }
        return stream.ToArray();
    }
}
