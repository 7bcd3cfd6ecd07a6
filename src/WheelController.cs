/*
 * Manages a car's owned wheels and fits them to the car's wheel colliders. _purchasedWheel holds
 * the owned wheels, CurrentWheel is the fitted one and ActiveWheel is the one on show, which may
 * be an unowned preview. Enable spawns four copies of the wheel prefab, scales them by size and
 * hands them to the colliders. Outside the Tuning scene it first bakes the wheel into one mesh and
 * material. SetConfig and GetConfig move the owned list and the current wheel to and from a byte
 * array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WheelController : TuningSingelton<WheelController>, ITuning {
    private RCC_CarControllerV3 _rccCar;
    private readonly List<Wheel> _purchasedWheel = new List<Wheel>();
    public Wheel CurrentWheel, ActiveWheel;

    /// <summary>
    /// The component is cached after the first lookup. Unity's null check also triggers a new
    /// lookup once the cached component is destroyed.
    /// </summary>
    private RCC_CarControllerV3 RCC_Car => _rccCar
        ? _rccCar
        : _rccCar = GetComponent<RCC_CarControllerV3>();


    private void Awake() {
        // A CurrentWheel that is already set is kept, so the default wheel is neither added nor
        // shown.
        if (CurrentWheel != null)
            return;
        var carController = gameObject.GetComponent<CarController>();
        // The car's default wheel counts as owned from the start, so the owned list is never empty
        // after Awake.
        CurrentWheel = new Wheel((short) carController.DefaultWheelID, (byte) carController.DefaultWheelSize);
        _purchasedWheel.Add(CurrentWheel);
        Refresh();
    }

    public bool Purchased(Wheel wheel) {
        return _purchasedWheel.Contains(wheel);
    }

    public void Purchase() {
        // Buying a wheel that is already owned does nothing. Otherwise it joins the owned list and
        // becomes CurrentWheel.
        if (Purchased(ActiveWheel)) return;
        _purchasedWheel.Add(ActiveWheel);
        Install(ActiveWheel);
    }

    /// <summary>
    /// A wheel that is not owned is never installed; the owned instance is fitted, so its colours
    /// come with it.
    /// </summary>
    public void Install(Wheel wheel) {
        if (!Purchased(wheel)) return;
        CurrentWheel = _purchasedWheel.First(w => w.Equals(wheel));
    }

    public void Refresh() {
        Enable(CurrentWheel);
    }

    public void Enable(Wheel wheel) {
        // For an owned wheel, the owned instance with the same ID and size is shown, along with
        // its stored colours. An unowned wheel is shown as passed in, for preview.
        ActiveWheel = _purchasedWheel.Contains(wheel)
            ? _purchasedWheel.First(w => w.ID == wheel.ID && w.Size == wheel.Size)
            : wheel;
        var wheelObj = CarInformation.Instance.GetWheel(ActiveWheel.ID);
        // ActiveWheel has already changed when a missing prefab stops the method here.
        if (wheelObj == null) return;
        // Size grows both the radius and the scale. Size 5 gives collider radius 0.3 + 0.15 = 0.45
        // and a model scale of 1.5 on Y and Z.
        var colliderRadius = 0.3f + ActiveWheel.Size * 0.03f;
        var scale = 1 + ActiveWheel.Size * 0.1f;
        var gameObjects = new List<GameObject> {
            Instantiate(wheelObj, Vector3.zero, Quaternion.identity)
        };
        gameObjects[0].transform.localScale = new Vector3(1, scale, scale);
        gameObjects[0].layer = 10;
        ActiveWheel.SetRenderers(new Renderer[] {gameObjects[0].GetComponent<MeshRenderer>()});
        var garage = false;
        // Outside the Tuning scene the model is baked into a single mesh. The per-wheel Y and Z
        // scale is then reset to 1 in the loop below, so only the collider radius follows the
        // size.
        if (SceneManager.GetActiveScene().name != "Tuning") {
            CreateMesh(gameObjects[0]);
            garage = true;
        }

        // Copies are made after baking, so all four start from the same prepared object. The loop
        // below indexes this list, so it serves at most four colliders.
        for (var i = 0; i < 3; i++)
            gameObjects.Add(Instantiate(gameObjects[0], Vector3.zero, Quaternion.identity));
        var j = 0;
        foreach (var wheelCollider in RCC_Car.allWheelColliders) {
            var wheelTransform = gameObjects[j].transform;
            wheelTransform.parent = wheelCollider.wheelModel;
            wheelTransform.position = wheelCollider.wheelModel.position;
            wheelTransform.rotation = wheelCollider.wheelModel.rotation;
            // Wheels on the positive local X side are mirrored by flipping the X scale.
            wheelTransform.localScale = new Vector3(
                wheelCollider.wheelModel.localPosition.x > 0 ? wheelTransform.localScale.x * -1 : wheelTransform.localScale.x,
                garage ? 1 : wheelTransform.localScale.y,
                garage ? 1 : wheelTransform.localScale.z
            );
            wheelCollider.InstallWheel(wheelTransform, colliderRadius);
            j++;
        }

        RCC_Car.sleepingRigid = false;
    }

    private Texture2D aTexture;
    private Texture2D mgTexture;
    private Mesh wheelMesh;
    private Material wheelMaterial;

    /// <summary>
    /// aTexture is only set together with mgTexture, wheelMesh and wheelMaterial, so null means nothing was baked.
    /// </summary>
    private void OnDestroy() {
        if (aTexture == null) return;
        DestroyImmediate(aTexture);
        DestroyImmediate(mgTexture);
        DestroyImmediate(wheelMesh);
        DestroyImmediate(wheelMaterial);
    }

    private void CreateMesh(GameObject wheelObject) {
        // Each bake replaces the textures, mesh and material of the previous one.
        if (aTexture != null) {
            DestroyImmediate(aTexture);
            DestroyImmediate(mgTexture);
            DestroyImmediate(wheelMesh);
            DestroyImmediate(wheelMaterial);
        }

        // Bakes every non-tire material into solid-colour 2x2 pixel blocks of copies of the tire's
        // albedo and metallic-gloss maps. The submeshes are then merged into one mesh that needs a
        // single material.
        var meshFilter = wheelObject.GetComponentInChildren<MeshFilter>();
        var meshRenderer = wheelObject.GetComponentInChildren<MeshRenderer>();
        var combine = new List<CombineInstance>();

        var materialTab = meshRenderer.sharedMaterials;
        // The first material whose name contains "Tire" supplies the textures and the base
        // material. First throws if there is none.
        var disk = materialTab.First(m => m.name.Contains("Tire"));
        var dmg = (Texture2D) disk.GetTexture("_MetallicGlossMap");
        // The copies have the same size and format as the sources, which Graphics.CopyTexture
        // needs.
        aTexture = new Texture2D(disk.mainTexture.width, disk.mainTexture.height, ((Texture2D) disk.mainTexture).format,
            true);
        mgTexture = new Texture2D(dmg.width, dmg.height, dmg.format, true);

        aTexture.name = wheelObject.name + " (Albedo)";
        mgTexture.name = wheelObject.name + " (Metal and Gloss)";

        Graphics.CopyTexture(disk.mainTexture, aTexture);
        Graphics.CopyTexture(dmg, mgTexture);

        var indexT = 0;
        // One block spans two pixels, so a 256-pixel-wide texture gives size = 1/128. Block 0 is
        // sampled at UV (1/256, 1/256), the middle of pixels 0 and 1.
        var size = 1f / (aTexture.width / 2);

        var material = materialTab;
        for (var i = 0; i < material.Length; i++) {
            var combi = new CombineInstance {
                mesh = Instantiate(meshFilter.sharedMesh),
                subMeshIndex = i,
                transform = meshFilter.transform.localToWorldMatrix
            };


            if (material[i] != disk) {
                var temp = new Vector2[combi.mesh.vertexCount];
                // Every vertex of this submesh gets the same UV, the centre of its block, so the
                // submesh renders as one flat colour.
                var v2 = new Vector2(size * indexT + size / 2, size / 2);
                for (var j = 0; j < temp.Length; j++) temp[j] = v2;

                combi.mesh.uv = temp;

                // Metallic goes into the RGB channels and smoothness into alpha of the
                // metallic-gloss block.
                var glossMapScale = material[i].GetFloat("_Glossiness");
                var metallicMapScale = material[i].GetFloat("_Metallic");
                var valueColor = new Color(metallicMapScale, metallicMapScale, metallicMapScale, glossMapScale);
                for (var j = 0; j < 2; j++) {
                    aTexture.SetPixel(indexT * 2, j, material[i].color);
                    aTexture.SetPixel(indexT * 2 + 1, j, material[i].color);
                    mgTexture.SetPixel(indexT * 2, j, valueColor);
                    mgTexture.SetPixel(indexT * 2 + 1, j, valueColor);
                }

                indexT++;
            }

            combine.Add(combi);
        }

        wheelMesh = new Mesh {name = wheelObject.name + "_(Final mesh)"};
        // Merging submeshes leaves one submesh, which matches the single material assigned below.
        // The per-submesh mesh copies are no longer needed.
        wheelMesh.CombineMeshes(combine.ToArray(), true);
        foreach (var c in combine)
            Destroy(c.mesh);
        // Apply uploads the SetPixel changes to the GPU.
        aTexture.Apply();
        mgTexture.Apply();

        var mat = wheelMaterial = new Material(disk);
        // At quality level 0, scenes other than Shop use a vertex-lit paint shader for the wheel.
        if (GameSettings.Quality == 0) {
            if (SceneManager.GetActiveScene().name != "Shop")
                mat.shader = Shader.Find("Bubblegum/Paint/Paint Vertex Lit");
        }

        mat.SetTexture("_MainTex", aTexture);
        mat.SetTexture("_MetallicGlossMap", mgTexture);
        wheelObject.name += "_(Combined)";
        wheelObject.GetComponent<MeshFilter>().sharedMesh = wheelMesh;
        wheelObject.GetComponent<MeshRenderer>().materials = new[] {mat};
    }

    /// <summary>
    /// Applies saved data and then shows the restored current wheel.
    /// </summary>
    public void SetEnableConfig(byte saveVersion, byte[] data) {
        SetConfig(saveVersion, data);
        Enable(CurrentWheel);
    }

    public void SetConfig(byte saveVersion, byte[] data) {
        // The owned list is cleared first, so a failure while reading leaves it empty or partly
        // filled.
        _purchasedWheel.Clear();
        var stream = new MemoryStream(data);
        using (var reader = new BinaryReader(stream)) {
            // Version 1 uses Int32 counts, IDs and sizes and float colours, and version 2 uses
            // bytes, both storing colours per wheel. Any other version uses bytes and stores
            // colours only for the current wheel.
            switch (saveVersion) {
                case 1:
                    var length = reader.ReadInt32();
                    for (var i = 0; i < length; i++) {
                        var wheel = new Wheel((short) reader.ReadInt32(), (byte) reader.ReadInt32());
                        if (reader.ReadBoolean()) {
                            var count = reader.ReadInt32();
                            var colors = new List<Color>();
                            for (var j = 0; j < count; j++) {
                                colors.Add(new Color(reader.ReadSingle(),
                                    reader.ReadSingle(), reader.ReadSingle()));
                            }

                            wheel.materialsColors = colors.ToArray();
                        }

                        _purchasedWheel.Add(wheel);
                    }

                    var id = reader.ReadInt32();
                    var size = reader.ReadInt32();
                    // First throws InvalidOperationException if the saved current wheel is not in
                    // the owned list.
                    CurrentWheel = _purchasedWheel.First(w => w.ID == id && w.Size == size);
                    break;
                case 2:
                    var l = reader.ReadByte();
                    for (var i = 0; i < l; i++) {
                        var wheel = new Wheel(reader.ReadByte(), reader.ReadByte());
                        if (reader.ReadBoolean()) {
                            var count = reader.ReadByte();
                            var colors = new List<Color>();
                            for (var j = 0; j < count; j++) {
                                // Colour bytes become a Color32 with alpha 255, so the alpha is
                                // not stored.
                                colors.Add(new Color32(reader.ReadByte(),
                                    reader.ReadByte(), reader.ReadByte(), 255));
                            }

                            wheel.materialsColors = colors.ToArray();
                        }

                        _purchasedWheel.Add(wheel);
                    }

                    var id2 = reader.ReadByte();
                    var size2 = reader.ReadByte();
                    CurrentWheel = _purchasedWheel.First(w => w.ID == id2 && w.Size == size2);
                    break;
                default:
                    var lenght = reader.ReadByte();
                    for (var i = 0; i < lenght; i++) {
                        var wheel = new Wheel(reader.ReadByte(), reader.ReadByte());
                        _purchasedWheel.Add(wheel);
                    }

                    var id3 = reader.ReadByte();
                    var size3 = reader.ReadByte();
                    CurrentWheel = _purchasedWheel.First(w => w.ID == id3 && w.Size == size3);
                    if (reader.ReadBoolean()) {
                        var count = reader.ReadByte();
                        var colors = new List<Color>();
                        for (var j = 0; j < count; j++) {
                            colors.Add(new Color32(reader.ReadByte(),
                                reader.ReadByte(), reader.ReadByte(), 255));
                        }

                        // Only the current wheel gets colours in this layout, and they are stored
                        // on the owned instance itself.
                        CurrentWheel.materialsColors = colors.ToArray();
                    }

                    break;
            }
        }

        stream.Close();
    }

    /// <summary>
    /// Writes the layout that SetConfig's default branch reads: owned count, ID and size pairs, the
    /// current ID and size, a colour flag, then the colour count and each colour. Counts and IDs
    /// are cast to byte, so values above 255 wrap.
    /// </summary>
    public byte[] GetConfig() {
        var stream = new MemoryStream();
        byte[] value;
        using (var writer = new BinaryWriter(stream)) {
            writer.Write((byte) _purchasedWheel.Count);
            foreach (var wheel in _purchasedWheel) {
                writer.Write((byte) wheel.ID);
                writer.Write(wheel.Size);
            }

            writer.Write((byte) CurrentWheel.ID);
            writer.Write(CurrentWheel.Size);
            // Only the current wheel's colours are saved, matching what the default branch
            // restores.
            if (CurrentWheel.materialsColors == null) {
                writer.Write(false);
            }
            else {
                writer.Write(true);
                writer.Write((byte) CurrentWheel.materialsColors.Length);
                foreach (var c in CurrentWheel.materialsColors)
                    Tools.WriteColor(writer, c);
            }
        }

        value = stream.ToArray();
        stream.Close();
        return value;
    }
}
