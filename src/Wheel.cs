/*
 * Identifies a wheel by ID and size, which alone drive equality and hashing, and edits colors of
 * its materials whose name contains "Paint". SetRenderers must come before any other color call,
 * since those index _wheelRenderers; it captures current colors or reapplies stored ones.
 */
using System;
using System.Linq;
using UnityEngine;

public class Wheel : IEquatable<Wheel> {
    public readonly short ID;
    public readonly byte Size;

    /// <summary>
    /// Saved paint colors, one per Paint material of the first renderer; null until Save runs or it
    /// is assigned.
    /// </summary>
    public Color[] materialsColors;
    Renderer[] _wheelRenderers;

    public Wheel(short id, byte size) {
        ID = id;
        Size = size;
    }

    public void SetRenderers(Renderer[] renderers) {
        _wheelRenderers = renderers;
        if (materialsColors == null) {
            Save();
        }
        else {
            Paint(materialsColors);
        }
    }

    public bool Equals(Wheel other) {
        if (ReferenceEquals(null, other)) {
            return false;
        }

        if (ReferenceEquals(this, other)) {
            return true;
        }

        return ID == other.ID && Size == other.Size;
    }

    public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) {
            return false;
        }

        if (ReferenceEquals(this, obj)) {
            return true;
        }

        if (obj.GetType() != GetType()) {
            return false;
        }

        return Equals((Wheel) obj);
    }

    public override int GetHashCode() {
        unchecked {
            // Example: ID 2, Size 16 gives 794 ^ 16 = 778.
            return (ID * 397) ^ Size;
        }
    }

    public override string ToString() => $"Wheel ID:{ID}, Size:{Size}";

    public Material[] GetMaterials() => _wheelRenderers[0].materials.Where(m => m.name.Contains("Paint")).ToArray();

    public void Paint(int matid, Color newcolor) {
        _wheelRenderers[0].materials.Where(m => m.name.Contains("Paint")).ToArray()[matid].color = newcolor;
    }

    public void Paint(Color[] newcolor) {
        foreach(Renderer renderer in _wheelRenderers) {
            for(int i = 0; i < newcolor.Length; i++) {
                // An index past a renderer's Paint material count throws, so newcolor must not be
                // longer than that count.
                renderer.materials.Where(m => m.name.Contains("Paint")).ToArray()[i].color = newcolor[i];
            }
        }
    }

    public void ResetColors() {
        // sharedMaterials keeps the asset colors, which are copied back into the instanced
        // materials of the first renderer only.
        Color[] colora = _wheelRenderers[0].sharedMaterials.Where(m => m.name.Contains("Paint")).Select(m => m.color).ToArray();
        for(int i = 0; i < colora.Length; i++) {
            _wheelRenderers[0].materials.Where(m => m.name.Contains("Paint")).ToArray()[i].color = colora[i];
        }
    }

    public Color GetRawColor(int matid) {
        return _wheelRenderers[0].sharedMaterials.Where(m => m.name.Contains("Paint")).ToArray()[matid].color;
    }

    public void Reload(int matid) {
        foreach(Renderer renderer in _wheelRenderers) {
        }
    }

    public void Reload() {
        // Only the first renderer is repainted here, unlike Paint(Color[]).
        for(int i = 0; i < materialsColors.Length; i++) {
            Paint(i, materialsColors[i]);
        }
    }

    public void Save() {
        // Reads the first renderer only.
        materialsColors = GetMaterials().Select(m => m.color).ToArray();
    }
}
