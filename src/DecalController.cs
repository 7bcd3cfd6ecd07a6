/*
 * Applies one decal texture to the car body. On wake it gathers the chassis body material plus a
 * copy of the decal material, points the decal slot of each other decal renderer's parent at that
 * copy and hides the decal renderers. Textures move through two slots: a preview loaded by
 * SetTexture(Decal) and an applied texture kept by SetDecal, and ReturnTexture restores the
 * applied one after previewing. Custom decals' textures are destroyed when dropped, while default
 * ones are unloaded as resources. EditMode builds collider-only copies of the decal meshes, and
 * the config methods store the chosen decal by its hash.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class DecalController : TuningSingelton<DecalController>, ITuning
{
    [SerializeField] private Renderer[] _renderers;

    /// <summary>
    /// Materials whose cover or main texture SetTexture(Texture) replaces; filled once in Awake.
    /// </summary>
    private List<Material> _decalMaterials = new List<Material>();

    public Decal CurrentDecal;
    /// <summary>
    /// Texture of the applied decal; released when another decal is applied or this component is
    /// destroyed.
    /// </summary>
    private Texture2D _customTexture;
    /// <summary>
    /// Texture of the decal being previewed; after SetDecal it can be the same object as
    /// _customTexture.
    /// </summary>
    private Texture2D _previewTexture;

    /// <summary>
    /// Holder for the collider copies built by EditMode; replaced on every EditMode call.
    /// </summary>
    private GameObject decals;
    private Decal previewDecal;

    private void Awake()
    {
        var chassisRend = GetComponent<ColorController>().GetChassisRenderer();
        var chassisMaterials = chassisRend.sharedMaterials;

        // Takes whichever body material the chassis holds at this moment, so if ColorController
        // has already set up its copy, that copy is the one recorded.
        var material = chassisMaterials.FirstOrDefault(m => m.name.Contains("Car_Body"));
        _decalMaterials.Add(material);

        material = chassisMaterials.FirstOrDefault(m => m.name.Contains("Decal"));
        if (material != null)
        {
            var materialIndex = System.Array.IndexOf(chassisMaterials, material);
            // Cloned so texture changes stay on this car instead of altering the shared decal
            // asset.
            material = new Material(material);
            chassisMaterials[materialIndex] = material;
            chassisRend.materials = chassisMaterials;
            _decalMaterials.Add(material);
        }

        foreach (var rend in _renderers)
        {
            rend.gameObject.SetActive(false);

            var meshRend = rend.transform.parent.GetComponent<MeshRenderer>();
            var materials = meshRend.sharedMaterials;
            var decalMaterial = materials.FirstOrDefault(m => m.name.Contains("Decal"));
            // The Chassis already holds the cloned material from above, so only other parents are
            // repointed.
            if (decalMaterial != null && meshRend.gameObject.name != "Chassis")
            {
                var materialIndex = System.Array.IndexOf(materials, decalMaterial);
                materials[materialIndex] = material;
                meshRend.materials = materials;
            }
        }

        // Starts with the clear decal until a saved or chosen decal is applied.
        SetTexture(DecalLoader.ClearDecal);
    }

    public void SetDecal(Decal decal)
    {
        // The car's ID is tracked in UsingCars only for custom decals, those without a Default,
        // and moves from the old decal to the new one.
        if (CurrentDecal != null)
            if (CurrentDecal.UsingCars.Contains(GarageController.CurrentCar.GarageObj.ID))
                CurrentDecal.UsingCars.Remove(GarageController.CurrentCar.GarageObj.ID);
        if (decal != null)
            if (decal.Default == null)
                decal.UsingCars.Add(GarageController.CurrentCar.GarageObj.ID);


        // Frees the applied texture while CurrentDecal still names its owner: custom textures are
        // runtime objects and are destroyed, default ones are loaded assets and are unloaded, so
        // CurrentDecal must be set whenever _customTexture is.
        if (_customTexture != null)
        {
            if (CurrentDecal.Default == null)
                Destroy(_customTexture);
            else
                Resources.UnloadAsset(_customTexture);
        }

        CurrentDecal = decal;
        // The preview becomes the applied texture (none for Clear, whose preview is not a decal's);
        // SetTexture(Decal) never destroys a custom preview equal to it.
        _customTexture = decal == null ? null : _previewTexture;
        // Persists the new choice through DecalLoader right away.
        DecalLoader.Save();
    }

    private void OnDestroy()
    {
        // Only a custom decal's texture is destroyed here; a default decal's asset is left for the
        // resource system.
        if (CurrentDecal == null)
            return;
        if (CurrentDecal.Default == null)
            Destroy(_customTexture);
    }

    public void EditMode(bool enable)
    {
        if (decals != null)
            Destroy(decals);

        // The rigidbody stays kinematic while editing and is released once edit mode ends.
        GarageController.CurrentCar.GetRigidbody().isKinematic = enable;
        if (!enable)
            return;

        decals = new GameObject("Decals_Meshes");

        foreach (var rend in _renderers)
        {
            // Only layer-8 renderers whose parent part is active get a copy; e.g. a decal on a
            // hidden part is skipped.
            if (rend.gameObject.layer == 8 && rend.transform.parent.gameObject.activeInHierarchy)
            {
                // Keeping world position places each copy over the car; the collider is added and
                // the mesh renderer removed, leaving a collision-only mesh.
                var decMesh = Instantiate(rend.gameObject, decals.transform, true);
                decMesh.AddComponent<MeshCollider>();
                decMesh.SetActive(true);
                Destroy(decMesh.GetComponent<MeshRenderer>());
            }
        }
    }

    public void SetTexture(Texture texture)
    {
        foreach (var material in _decalMaterials)
            material.SetTexture(material.HasProperty("_CoverTex") ? "_CoverTex" : "_MainTex", texture);
    }

    public void SetTexture(Decal decal, bool purchased = false)
    {
        // The old preview is freed before switching: a custom preview is destroyed unless it is
        // now the applied texture, and a default one is unloaded.
        if (previewDecal != null)
        {
            if (previewDecal.Default == null && _previewTexture != null && _customTexture != _previewTexture)
                Destroy(_previewTexture);
            else if (previewDecal.Default != null && _previewTexture != null)
                Resources.UnloadAsset(_previewTexture);
        }
        previewDecal = decal;

        if (decal == null)
        {
            SetTexture(DecalLoader.ClearDecal);
            return;
        }

        // purchased loads straight into the applied slot, as when a saved decal is restored;
        // otherwise only the preview slot changes.
        if (purchased)
        {
            _customTexture = DecalLoader.LoadDecal(decal);
            SetTexture(_customTexture);
        }
        else
        {
            _previewTexture = DecalLoader.LoadDecal(decal);
            SetTexture(_previewTexture);
        }
    }

    public void ReturnTexture()
    {
        // Restores the applied look after previewing; with a decal set but no texture loaded, the
        // materials are left as they are.
        if (CurrentDecal == null)
        {
            SetTexture(DecalLoader.ClearDecal);
        }
        else
        {
            if (_customTexture != null)
                SetTexture(_customTexture);
        }
    }

    public void DestroyRenderers()
    {
        foreach (var rend in _renderers)
            Destroy(rend.gameObject);
    }

    public void SetEnableConfig(byte saveVersion, byte[] data)
    {
        SetConfig(saveVersion, data);
        // After the saved decal is chosen, its texture is loaded into the applied slot so it shows
        // at once.
        if (CurrentDecal != null)
        {
            SetTexture(CurrentDecal, true);
        }
    }

    public void SetConfig(byte saveVersion, byte[] data)
    {
        var stream = new MemoryStream(data);
        using (BinaryReader reader = new BinaryReader(stream))
        {
            // Layout: a bool saying whether a decal is set, then a 16-byte hash; a false flag
            // leaves CurrentDecal unchanged.
            if (reader.ReadBoolean())
            {
                var hash = reader.ReadBytes(16);
                CurrentDecal = DecalLoader.GetDecal(hash);
            }
        }
        stream.Close();
    }

    public byte[] GetConfig()
    {
        var stream = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            // Writes the flag-then-hash layout that SetConfig reads back, with the hash present
            // only when a decal is set.
            writer.Write(CurrentDecal != null);
            if (CurrentDecal != null)
                writer.Write(CurrentDecal.Hash);
        }
        byte[] data = stream.ToArray();
        stream.Close();
        return data;
    }
}
