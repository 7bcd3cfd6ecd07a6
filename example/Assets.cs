using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Es.InkPainter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The project's assets as the editor would hold them: the CarInformation asset, car and wheel prefabs,
/// and the list-element prefabs the scenes' scripts instantiate. Art is blank placeholders.
/// </summary>
public static class Assets
{
    public static readonly string[] MapNames = { "Airfield", "Harbour" };
    public static GameObject CarIcon, WheelButton, DecalButton, MaterialButton, RunButton, RoomLine, ChatMessage;

    public static void Register()
    {
        using (Engine.BuildingAssets())
        {
            var info = ScriptableObject.CreateInstance<CarInformation>();
            info.name = "CarInformation";
            info.IconCamera = Build.Add<Camera>(Build.Go("IconCamera")).gameObject;
            info.ColorBake = Build.Material("ColorBake", Color.white);
            info.Maps = MapNames.Select(Map).ToArray();
            info.DefaultDecals = new[] { Decal("Flames") };
            Engine.RegisterAsset("Assets/CarInformation", info);
            Engine.RegisterAsset("Cars/Car_Sedan", Car("Car_Sedan", "Sedan", 6, true, Color.red));
            Engine.RegisterAsset("Cars/Car_Coupe", Car("Car_Coupe", "Coupe", 8, false, Color.blue));
            foreach (var wheel in new[] { "Wheel_Stock", "Wheel_Sport", "Wheel_Rally" })
                Engine.RegisterAsset("Wheels/" + wheel, Wheel(wheel));
            Engine.RegisterAsset("Es.InkPainter.PaintMain", new Material(Shader.Find("Es/InkPainter/PaintMain")) { name = "PaintMain" });
            ListElements();
        }
    }

    private static Map Map(string name) => new Map
    {
        Name = name,
        LevelSprite = Sprite(Color.gray),
        ScoreBoardIds = Enum.GetValues<GameMode>().Select(m => new ScoreBoardId { Mode = m, ID = name + "_" + m }).ToArray()
    };

    private static Sprite Sprite(Color color) => UnityEngine.Sprite.Create(Build.Texture(4, 4, color), new Rect(0, 0, 4, 4), Vector2.zero);

    private static DefaultDecal Decal(string name)
    {
        var texture = Build.Texture(Globals.DecalSize.x, Globals.DecalSize.y, Color.clear);
        texture.name = name;
        Engine.RegisterAsset("Decals/" + name, texture);
        return new DefaultDecal { Name = name, Hash = MD5.HashData(Encoding.UTF8.GetBytes(name)), Icon = Sprite(Color.yellow) };
    }

    /// <summary>A quad per submesh, enough for the mesh merging to work on.</summary>
    private static Mesh Mesh(int subMeshes)
    {
        var mesh = new Mesh { name = "Mesh" + subMeshes };
        mesh.vertices = Enumerable.Range(0, subMeshes * 4).Select(i => new Vector3(i % 2, i / 2 % 2, i / 4)).ToArray();
        mesh.uv = mesh.vertices.Select(v => new Vector2(v.x, v.y)).ToArray();
        mesh.subMeshCount = subMeshes;
        for (int s = 0; s < subMeshes; s++)
            mesh.SetTriangles(new[] { 0, 1, 2, 2, 1, 3 }.Select(i => i + s * 4).ToArray(), s);
        return mesh;
    }

    private static MeshRenderer Renderer(GameObject go, params Material[] materials)
    {
        Build.Add<MeshFilter>(go).sharedMesh = Mesh(materials.Length);
        var renderer = Build.Add<MeshRenderer>(go);
        renderer.sharedMaterials = materials;
        return renderer;
    }

    private static GameObject Car(string prefab, string carName, int cost, bool firstCar, Color color)
    {
        var car = Build.Go(prefab);
        var chassisRoot = Build.Go("RCC_Chassis", car.transform);
        Build.Add<RCC_Chassis>(chassisRoot);
        var body = Build.Material("Car_Body_Paint", color);
        body.DeclareProperty("_CoverTex");
        var decal = Build.Material("Car_Decal", Color.white);
        var chassis = Build.Go("Chassis", chassisRoot.transform);
        var chassisRenderer = Renderer(chassis, body, Build.Material("Car_Paint_Stripe", Color.white), decal);
        chassis.layer = 8;
        chassis.tag = "Decal";
        var decalMesh = Build.Go("DecalMesh", chassis.transform);
        decalMesh.layer = 8;
        decalMesh.tag = "Decal";
        var decalRenderer = Renderer(decalMesh, decal);
        var spoilerPaint = Build.Material("Car_Spoiler_Paint", Color.black);
        for (byte id = 0; id < 2; id++)
        {
            var part = Build.Go("Spoiler_" + id, chassis.transform, id == 0);
            Renderer(part, spoilerPaint);
            Build.Add<Part>(part, "Type", PartType.Spoiler, "ID", id, "stockPart", id == 0);
        }
        var collider = Build.Go("Collider", car.transform);
        Build.Add<MeshCollider>(collider);
        Build.Add<CheckPointDetector>(collider);
        var proximity = Build.Go("Proximity", car.transform);
        Build.Add<MeshCollider>(proximity).isTrigger = true;
        Build.Add<CloserMultipler>(proximity);
        var wheels = new[] { "FL", "FR", "RL", "RR" }.Select((n, i) =>
        {
            var go = Build.Go("Wheel" + n, car.transform);
            go.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.2f : -1.2f);
            var model = Build.Go("Model" + n, go.transform);
            return Build.Add<RCC_WheelCollider>(go, "wheelModel", model.transform, "suspensionDistance", 0.2f, "spring", 35000f, "damper", 2500f);
        }).ToArray();
        // Beside the chassis, so merging it leaves the plates whole.
        foreach (var side in Enum.GetValues<NumberPlace.Side>())
            Build.Add<NumberPlace>(Build.Go("NumberPlace" + side, car.transform), "PlaceSide", side);
        var icon = Build.Go("IconPoint", car.transform);
        Build.Add<CarProjecton>(Build.Go("Projection", car.transform));
        Build.Add<TextMeshPro>(Build.Go("Nickname", car.transform));
        Build.Add<CarNickname>(car.transform.Find("Nickname").gameObject);

        Build.Add<CarController>(car, "CarCost", cost, "Name", carName, "FirstCar", firstCar, "DefaultColor", color,
            "IconCameraTransform", icon.transform);
        Build.Add<Rigidbody>(car);
        Build.Add<RCC_CarControllerV3>(car, "allWheelColliders", wheels, "FrontLeftWheelCollider", wheels[0],
            "FrontRightWheelCollider", wheels[1], "RearLeftWheelCollider", wheels[2], "RearRightWheelCollider", wheels[3]);
        Build.Add<ColorController>(car, "_chassisRenderers", new Renderer[] { chassisRenderer });
        Build.Add<PartsController>(car);
        Build.Add<DecalController>(car, "_renderers", new Renderer[] { decalRenderer });
        Build.Add<WheelController>(car);
        Build.Add<SuspensionController>(car);
        Build.Add<NumberController>(car, "_numberplate", Plate());
        Build.Add<DriftManager>(car);
        Build.Add<CarCrushController>(car);
        return car;
    }

    private static GameObject Plate()
    {
        var plate = Build.Go("Numberplate");
        Build.Add<NumberplateObject>(plate, "_text", Build.Add<TextMeshPro>(Build.Go("Number", plate.transform)),
            "_region", Build.Add<TextMeshPro>(Build.Go("Region", plate.transform)), "_renderer", Renderer(plate, Build.Material("Plate", Color.white)));
        return plate;
    }

    private static GameObject Wheel(string name)
    {
        var wheel = Build.Go(name);
        var tire = Build.Material("Wheel_Tire", Color.black);
        tire.mainTexture = Build.Texture(8, 8, Color.black);
        tire.SetTexture("_MetallicGlossMap", Build.Texture(8, 8, Color.gray));
        Renderer(wheel, tire, Build.Material("Wheel_Rim_Paint", Color.white), Build.Material("Wheel_Disk_Paint", Color.gray));
        return wheel;
    }

    private static void ListElements()
    {
        CarIcon = Build.Go("CarIcon");
        Build.Add<GarageCarIcon>(CarIcon, "_name", Build.Text(CarIcon.transform, "CarName"),
            "_icon", Build.Add<RawImage>(Build.Go("Icon", CarIcon.transform)), "_button", Build.Add<Button>(CarIcon));

        WheelButton = Build.Go("WheelButton");
        Build.Add<Button>(WheelButton);
        Build.Add<Animation>(WheelButton);
        var wheelButton = Build.Add<WheelButton>(WheelButton, "_installedIcon", Build.Go("Installed", WheelButton.transform),
            "_wheelIcon", Build.Add<Image>(Build.Go("WheelIcon", WheelButton.transform)),
            "_installedColor", Color.green, "_purchasedColor", Color.yellow);
        Build.Set(wheelButton, "_sizeButtons", Enumerable.Range(0, 3).Select(i =>
        {
            var size = Build.Button(WheelButton.transform, "Size" + i, wheelButton, "Click", i);
            Build.Text(size.transform, "SizeText", "R" + (14 + i));
            return size.gameObject;
        }).ToArray());

        DecalButton = Build.Go("DecalButton");
        Build.Add<Button>(DecalButton);
        // The element's clips show and hide its Edit, Copy, Remove and Export buttons, hidden until it is selected.
        var actions = Build.Go("Actions", DecalButton.transform, false).transform;
        var animation = Build.Add<Animation>(DecalButton);
        animation.AddClip("DecalButtonEnable", "Actions", true);
        animation.AddClip("DecalButtonDisable", "Actions", false);
        Build.Add<DecalButton>(DecalButton, "_editButton", Build.Button(actions, "Edit"),
            "_duplicateButton", Build.Button(actions, "Copy"), "_removeButton", Build.Button(actions, "Remove"),
            "_exportButton", Build.Button(actions, "Export"), "_installButton", Build.Button(DecalButton.transform, "Install"),
            "_installCheck", Build.Go("Check", DecalButton.transform), "_decalImage", Build.Add<Image>(Build.Go("DecalImage", DecalButton.transform)),
            "_customDecalText", Build.Text(DecalButton.transform, "DecalText"), "_buttonImage", Build.Add<Image>(DecalButton));

        MaterialButton = Build.Go("MaterialButton");
        Build.Add<Button>(MaterialButton);
        Build.Add<ColorPattern>(MaterialButton, "_materialNumber", Build.Text(MaterialButton.transform, "Number"),
            "_colorImage", Build.Add<Image>(Build.Go("Swatch", MaterialButton.transform)));

        RunButton = Build.Go("RunButton");
        Build.Add<Button>(RunButton);
        Build.Add<SingleRunButton>(RunButton, "_buttonImage", Build.Add<Image>(RunButton), "_name", Build.Text(RunButton.transform, "RunName"),
            "_selectBorder", Build.Go("Selected", RunButton.transform, false));

        RoomLine = Build.Go("RoomLine");
        Build.Add<Button>(RoomLine);
        Build.Add<RoomListString>(RoomLine, "_nameText", Build.Text(RoomLine.transform, "RoomName"), "_mapText", Build.Text(RoomLine.transform, "RoomMap"),
            "_modeText", Build.Text(RoomLine.transform, "RoomMode"), "_playersText", Build.Text(RoomLine.transform, "RoomPlayers"),
            "_lock", Build.Add<Image>(Build.Go("Lock", RoomLine.transform, false)));

        ChatMessage = Build.Go("ChatMessage");
        Build.Add<Text>(ChatMessage);
    }
}
