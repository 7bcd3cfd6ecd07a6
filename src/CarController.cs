/*
 * Keeps a car's tuning components and packs their byte configs into its GarageObj save blob, then
 * bakes the car's meshes into one combined mesh. Awake creates the garage record and collects each
 * ITuning component, keyed by its type name, plus a PartPurchaser wrapping the PartsController.
 * The save paths copy controller configs into _save, and GetSave packs them in Controllers enum
 * order. Load parses either blob layout back into _save and pushes each entry to its controller
 * through Reload. A non-quiet load outside the Tuning scene, or Created in the Shop scene, runs
 * AdvancedMerge, whose mesh and textures OnDestroy frees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class CarController : MonoBehaviour {
	public int CarCost = 6;
	public string Name; // not an id
	public int DefaultWheelID;
	public int DefaultWheelSize;
	public bool FirstCar;
	public bool FreeDecals;
	public Color DefaultColor;
	public Transform IconCameraTransform;
	[HideInInspector]
	public GameObject ColliderObject;

	/// <summary>
	/// GetSave and Load use these names as _save keys, so only controllers whose type name equals a
	/// value here are written to or read from the blob. The order fixes the blob layout, so
	/// reordering it misreads existing saves.
	/// </summary>
	public enum Controllers {
		ColorController,
		PartsController,
		PowerController,
		DecalController,
		WheelController,
		PartPurchaser,
		NumberController,
		SuspensionController
	}

	/// <summary>
	/// The version of the current _save contents. Load overwrites it with the blob's first byte and
	/// resets it after upgrading.
	/// </summary>
	private byte _saveVerison = Globals.SAVE_VERSION;
	private RCC_CarControllerV3 _car;
	private Rigidbody _carRigidbody;
	private DriftManager _driftManager;
	[HideInInspector]
	public GarageObj GarageObj;
	private Dictionary<string, ITuning> _controllers;
	/// <summary>
	/// Holds the last captured config bytes per controller type name, which GetSave and Reload
	/// read.
	/// </summary>
	private readonly Dictionary<string, byte[]> _save = new Dictionary<string, byte[]>();
	private Texture2D _aTexture;
	private Texture2D _mgTexture;
	private Mesh _combinedMesh;

	private void Awake() {
		GarageObj = GarageController.GenerateGarageObj(gameObject.name.Replace("(Clone)", string.Empty), Name);
		GarageObj.SellPrice = PriceController.CalculatePrice(CarCost);
		_car = GetComponent<RCC_CarControllerV3>();
		_carRigidbody = GetComponent<Rigidbody>();
		_driftManager = GetComponent<DriftManager>();
		ControllersInitialize();
	}

	/// <summary>
	/// GetController calls this too, so lookups made before Awake still find the map. _controllers
	/// is assigned before the PartPurchaser line, so that line's nested GetController call returns
	/// at the null check instead of recursing.
	/// </summary>
	private void ControllersInitialize() {
		if(_controllers != null)
			return;
		_controllers = new Dictionary<string, ITuning>();
		var allyControllers = gameObject.GetComponents<ITuning>();
		foreach(ITuning controller in allyControllers)
			_controllers.Add(controller.GetType().ToString(), controller);
		_controllers.Add(typeof(PartPurchaser).ToString(), new PartPurchaser (GetController<PartsController>()));
	}

	private void OnDestroy() {
		// A null mesh means AdvancedMerge never ran, so the textures were never created either.
		if(_combinedMesh == null)
			return;
		Destroy(_combinedMesh);
		Destroy(_aTexture);
		Destroy(_mgTexture);
	}

	public void Reload(Type type) {
		Reload(type.ToString());
	}

	/// <summary>
	/// Returns false when the controller or its saved bytes are missing, or when applying them
	/// throws. A quiet reload uses SetConfig, and otherwise SetEnableConfig is used.
	/// </summary>
	public bool Reload(string type, bool quiet = false) {
		if(!_controllers.ContainsKey(type) || !_save.ContainsKey(type))
			return false;
		try {
			if(quiet)
				_controllers[type].SetConfig(_saveVerison, _save[type]);
			else
				_controllers[type].SetEnableConfig(_saveVerison, _save[type]);
		}
		catch (Exception exception) {
			Debug.LogException(exception, this);
			return false;
		}
		
		return true;
	}

	public T GetController<T>() {
		ControllersInitialize();
		// The cast throws if no controller is registered under T's type name.
		return (T)_controllers[typeof(T).ToString()];
	}

	public RCC_CarControllerV3 GetCarController() {
		return _car;
	}

	public Rigidbody GetRigidbody() {
		return _carRigidbody;
	}

	public DriftManager GetDriftManager() {
		return _driftManager;
	}

	private void UpdateSaveData() {
		foreach (KeyValuePair<string, ITuning> controller in _controllers) {
			UpdateSaveData (controller.Key);
		}
	}

	/// <summary>
	/// If GetConfig throws, the previous entry in _save is kept and false is returned.
	/// </summary>
	private bool UpdateSaveData (string type) {
		if(!_controllers.ContainsKey(type))
			return false;

		ITuning controller = _controllers [type];
		byte[] save = new byte[0];
		try {
			save = controller.GetConfig();
		}
		catch (Exception exception) {
			Debug.LogException(exception, this);
			return false;
		}
		if (_save.ContainsKey (type))
			_save [type] = save;
		else
			_save.Add (type, save);
		return true;
	}

	/// <summary>
	/// Each overload stops at the first controller that fails and writes nothing. Entries already
	/// refreshed stay in _save.
	/// </summary>
	public bool Save(Type type) {
		string sType = type.ToString ();
		if (!UpdateSaveData(sType))
			return false;
		WriteSave();
		return true;
	}

	public bool Save(Type type1, Type type2) {
		if (!UpdateSaveData(type1.ToString ()))
			return false;
		if (!UpdateSaveData(type2.ToString ()))
			return false;
		WriteSave();
		return true;
	}

	public bool Save(Type type1, Type type2, Type type3) {
		if (!UpdateSaveData(type1.ToString ()))
			return false;
		if (!UpdateSaveData(type2.ToString ()))
			return false;
		if (!UpdateSaveData(type3.ToString ()))
			return false;
		WriteSave();
		return true;
	}

	public void Save() {
		UpdateSaveData ();
		WriteSave();
	}

	public Dictionary<string, byte[]> GetSaveDictionary() {
		return _save;
	}

	/// <summary>
	/// The layout is one version byte, then for each enum value a ushort length followed by that
	/// many bytes, or 0 if absent. With only a 5-byte ColorController entry, that is 1 + 2 + 5 +
	/// 7×2 = 22 bytes. Each config must stay under 65536 bytes to fit its length field.
	/// </summary>
	public byte[] GetSave() {
		MemoryStream ms = new MemoryStream ();
		byte[] save;
		using (BinaryWriter bw = new BinaryWriter (ms)) {
			bw.Write(_saveVerison);
			foreach (Controllers controller in (Controllers[])Enum.GetValues(typeof(Controllers))) {
				string type = controller.ToString ();
				if (_save.ContainsKey (type)) {
					bw.Write((ushort)_save [type].Length);
					bw.Write (_save [type]);
				} else {
					bw.Write ((ushort)0);
				}
			}
		}
		save = ms.ToArray();
		ms.Close();
		return save;
	}

	private void WriteSave () {
		// Every save path ends here, replacing the garage blob with one rebuilt from the whole of
		// _save.
		GarageObj.Save = GetSave();
		GarageObj.Synchronize = false;
	}

	public void Load (GarageObj garageObj, bool quiet = false) {
		GarageObj = garageObj;
		Load (garageObj.Save, quiet);
	}

	public void Load (byte[] save, bool quiet = false) {
		ControllersInitialize ();
		// An empty blob loads nothing and instead captures the controllers' current state as the
		// baseline.
		if (save.Length == 0) {
			foreach (var controller in _controllers) {
				UpdateSaveData(controller.Key);
			}
			return;
		}
		// Clearing first stops entries from a previously loaded car from surviving the parse.
		_save.Clear();
		MemoryStream ms = new MemoryStream (save);
		try {
			using (BinaryReader br = new BinaryReader (ms)) {
				_saveVerison = br.ReadByte ();
				switch (_saveVerison) {
					// Version 1 holds a sell price, three skipped bytes, an entry count, and for
					// each entry a length, a type-name string and its bytes.
					case 1:
						GarageObj.SellPrice = br.ReadInt32();
						br.ReadBytes(3);
						int saveCount = br.ReadInt32 ();
						for (int i = 0; i < saveCount; i++) {
							int length = br.ReadInt32 ();
							string type = br.ReadString ();
							_save.Add (type, br.ReadBytes (length));
							Reload(type, quiet);
						}
						break;
					// Every other version uses the GetSave layout. Zero-length entries leave their
					// controller unchanged.
					default:
						foreach (Controllers controller in (Controllers[])Enum.GetValues(typeof(Controllers))) {
							string type = controller.ToString ();
							ushort length = br.ReadUInt16 ();
							if (length > 0) {
								byte[] itemSave = br.ReadBytes (length);
								_save.Add (type, itemSave);
								Reload(type, quiet);
							}
						}
						break;
				}
			}
			ms.Close ();
		}
		catch (Exception exception) {
			// On a parse failure, a sell price outside 0 to 5,000,000 becomes 200000 (for example,
			// -1 becomes 200000). The car is then sold, an error popup is shown and the current
			// car is recreated.
			Debug.LogException(exception);
			if ((int)GarageObj.SellPrice < 0 || (int)GarageObj.SellPrice > 5000000)
				GarageObj.SellPrice = 200000;
			GarageController.Sell(true);
			PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), ScriptLocalization.Get("BROKEN_CAR_SAVE"));
			GarageController.CreateCurrentCar();
			ms.Close ();
			return;
		}
		
		// For an older blob, every config is re-captured in the current format and the version is
		// bumped, so the next WriteSave writes the new layout.
		if (_saveVerison != Globals.SAVE_VERSION) {
			UpdateSaveData ();
			_saveVerison = Globals.SAVE_VERSION;
		}

		if (quiet)
			return;
		if (SceneManager.GetActiveScene ().name != "Tuning")
			AdvancedMerge ();
	}

	public void Created () {
		if (SceneManager.GetActiveScene ().name == "Shop")
			AdvancedMerge ();
	}

	/// <summary>
	/// Each Paint material is matched, with "(Hub)" stripped from its name, against an earlier one
	/// whose name contains it and whose color is equal. On a match, the slot is pointed at that
	/// earlier material, so identical paints share one material and one combined submesh. Renderers
	/// named "(TMP)" are skipped.
	/// </summary>
	private void FindDuplicateMaterials(List<MeshRenderer> renderers)
	{
		List<Material> materials = new List<Material>();
		foreach (MeshRenderer mr in renderers)
		{
			Material[] localMats;
			if (!mr.name.Contains("(TMP)"))
			{
				localMats = mr.sharedMaterials;
				for (int i = 0; i < localMats.Length; i++)
				{
					if (localMats[i].name.Contains("Paint"))
					{
						string rawName = localMats[i].name.Replace("(Hub)", "");
						List<Material> dus = materials.FindAll(m => m.name.Contains(rawName));
						if (dus.Count == 0)
						{
							materials.Add(localMats[i]);
							continue;
						}
						Material mat = dus.FirstOrDefault(m => m.color == localMats[i].color);
						if (mat == null)
						{
							materials.Add(localMats[i]);
							continue;
						}
						localMats[i] = mat;
					}
				}
				mr.materials = localMats;
			}
		}
	}

	/// <summary>
	/// Merges the chassis meshes per distinct material. It then folds the plain "Car" part meshes
	/// into one mesh coloured by small baked textures, and combines everything into one mesh on a
	/// new "Chassis (Combined)" child, hiding the originals. Sprite renderers and "(TMP)" renderers
	/// are moved under that child so they stay visible.
	/// </summary>
	public void AdvancedMerge()
	{
		var chassis = gameObject.GetComponentInChildren<RCC_Chassis> ();
		var allMeshFilters = chassis.GetComponentsInChildren<MeshFilter>();
		var allSpriteRenderers = chassis.GetComponentsInChildren<SpriteRenderer>();

		List<Material> exstractedMaterials = new List<Material>();
		List<MeshRenderer> allMeshRenderers = chassis.GetComponentsInChildren<MeshRenderer>().ToList();
		var chasisTransform = chassis.transform.Find("Chassis");
		var combinedChasis = new GameObject("Chassis (Combined)");
		combinedChasis.transform.parent = chassis.transform;
		combinedChasis.transform.localRotation = chasisTransform.localRotation;
		combinedChasis.transform.localPosition = Vector3.zero;
		combinedChasis.layer = 10;
		foreach (SpriteRenderer renderer in allSpriteRenderers)
		{
			renderer.transform.SetParent(combinedChasis.transform);
		}
		FindDuplicateMaterials(allMeshRenderers);

		foreach (MeshRenderer mr in allMeshRenderers)
		{
			if (mr.name.Contains("(TMP)"))
				continue;
			foreach (Material m in mr.sharedMaterials)
			{
				if (!exstractedMaterials.Contains(m))
					exstractedMaterials.Add(m);
			}
		}

		Dictionary<Material, Mesh> meshes = new Dictionary<Material, Mesh>();

		foreach (var exMat in exstractedMaterials)
		{
			// A decal showing the clear texture is skipped. Its meshes still get hidden when
			// another material's pass deactivates them.
			if (exMat.name.Contains("Decal") && exMat.mainTexture == DecalLoader.ClearDecal)
				continue;
			List<CombineInstance> combineMesh = new List<CombineInstance>();
			// Every mesh filter is deactivated on each pass, whether or not it uses this material.
			foreach (MeshFilter meshFilter in allMeshFilters)
			{
				MeshRenderer mr = meshFilter.GetComponent<MeshRenderer>();
				if (mr.gameObject.name.Contains("(TMP)"))
				{
					mr.transform.SetParent(combinedChasis.transform);
					allMeshRenderers.Remove(mr);
					continue;
				}

				Material[] mats = mr.sharedMaterials;
				for (var i = 0; i < mats.Length; i++)
				{
					if (mats[i] != exMat)
						continue;

					var combine = new CombineInstance();
					combine.mesh = meshFilter.sharedMesh;
					combine.subMeshIndex = i;
					// Uses world-space vertices. These are brought into chassis space when the
					// final mesh is built.
					combine.transform = meshFilter.transform.localToWorldMatrix;

					combineMesh.Add(combine);
				}
				meshFilter.gameObject.SetActive(false);
			}

			var mesh = new Mesh();
			mesh.CombineMeshes(combineMesh.ToArray(), true);
			meshes.Add(exMat, mesh);
		}

		var carPartsCount = meshes.Select(sm => sm.Key).Count(m => m.name.Contains("Car") && !m.name.Contains("Body") && !m.name.Contains("Body"));
		
		// Each part gets a 2-pixel-wide column of a 2-pixel-high texture, so 3 parts give a 6×2
		// texture. Point filtering keeps each part a flat colour.
		_aTexture = new Texture2D(carPartsCount*2, 2, TextureFormat.ARGB32, false)
		{
			filterMode = FilterMode.Point, name = gameObject.name + " (Albedo)"
		};
		_mgTexture = new Texture2D(carPartsCount*2, 2, TextureFormat.ARGB32, false)
		{
			filterMode = FilterMode.Point, name = gameObject.name + " (Metall and Gloss)"
		};
		int currentIteration = 0;
		// step is 1 / part count, and all UVs of part k sit at u = step·k + step/2, the centre of
		// its column. With 3 parts, part 1 gets 1/3 + 1/6 = 0.5.
		float step = 1f / (_aTexture.width / 2);
		List<CombineInstance> carPartMesh = new List<CombineInstance> ();
		Dictionary<Material, Mesh> newPartMesh = new Dictionary<Material, Mesh>();
		
		foreach (KeyValuePair<Material, Mesh> meshM in meshes)
		{
			if (meshM.Key.name.Contains("Car") && !meshM.Key.name.Contains("Body") && !meshM.Key.name.Contains("Decal"))
			{
				var combine = new CombineInstance
				{
					mesh = meshM.Value,
					subMeshIndex = 0,
					transform = Matrix4x4.identity
				};

				var uv = new Vector2[combine.mesh.vertexCount];
				var vector = new Vector2(step * currentIteration + (step / 2), 0.5f);
				for (var i = 0; i < uv.Length; i++) {
					uv[i] = vector;
				}
				combine.mesh.uv = uv;

				float smoothness = meshM.Key.GetFloat("_Glossiness");
				float metalic = meshM.Key.GetFloat("_Metallic");
				// Metallic is stored in RGB and smoothness in alpha of the second texture.
				Color externalLevels = new Color(metalic, metalic, metalic, smoothness);
				
				for (var i = 0; i < 2; i++)
				{
					_aTexture.SetPixel(currentIteration * 2, i, meshM.Key.color);
					_aTexture.SetPixel(currentIteration * 2 + 1, i, meshM.Key.color);
					_mgTexture.SetPixel(currentIteration * 2, i, externalLevels);
					_mgTexture.SetPixel(currentIteration * 2 + 1, i, externalLevels);
				}
				currentIteration++;
				carPartMesh.Add(combine);
			}
			else if(meshM.Key.name.Contains("Body") && GameSettings.Quality == 0) {
				if (SceneManager.GetActiveScene().name != "Shop") {
					meshM.Key.shader = Shader.Find("Bubblegum/Paint/Paint Damage Vertex Lit");
				}
				newPartMesh.Add(meshM.Key, meshM.Value);
			}
			else {
				newPartMesh.Add(meshM.Key, meshM.Value);
			}
		}
		
		_aTexture.Apply();
		_mgTexture.Apply();

		var colorBakeMesh = new Mesh () {name = "BakeColors_" + gameObject.name};
		colorBakeMesh.CombineMeshes (carPartMesh.ToArray (), true);

		var newColorBake = new Material (CarInformation.Instance.ColorBake);
		if (GameSettings.Quality == 0) {
			if (SceneManager.GetActiveScene().name != "Shop") {
				newColorBake.shader = Shader.Find("Bubblegum/Paint/Paint Vertex Lit");
			}
		}
		newColorBake.SetTexture("_MainTex", _aTexture);
		newColorBake.SetTexture("_MetallicGlossMap", _mgTexture);
			
		newPartMesh.Add(newColorBake, colorBakeMesh);
		
		var finalCombineInstances = new List<CombineInstance> ();
		foreach (KeyValuePair<Material, Mesh> mesh in newPartMesh) {
			// Converts the world-space merged meshes into the Chassis child's local space.
			var finalCombine = new CombineInstance {
				mesh = mesh.Value,
				subMeshIndex = 0,
				transform = chasisTransform.worldToLocalMatrix
			};

			finalCombineInstances.Add(finalCombine);
		}

		_combinedMesh = new Mesh() {name = gameObject.name + " (Final mesh)"};
		// Passing false keeps one submesh per entry, so the submeshes line up with the material
		// array taken from the same dictionary's keys.
		_combinedMesh.CombineMeshes (finalCombineInstances.ToArray (), false);

		combinedChasis.gameObject.AddComponent<MeshFilter> ().sharedMesh = _combinedMesh;
		combinedChasis.gameObject.AddComponent<MeshRenderer> ().sharedMaterials = newPartMesh.Keys.ToArray();

		// The intermediate meshes were copied into _combinedMesh, so only that mesh and the two
		// textures are kept.
		foreach (KeyValuePair<Material, Mesh> keyValue in newPartMesh) {
			Destroy(keyValue.Value);
		}
		foreach (KeyValuePair<Material, Mesh> keyValuePair in meshes) {
			Destroy(keyValuePair.Value);
		}
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Renders one frame through a temporary camera placed at IconCameraTransform into a render
	/// texture, then copies it into a new Texture2D that the caller owns. The camera and render
	/// texture are destroyed afterwards.
	/// </summary>
	public Texture2D CreateIcon() {
		Camera cam = Instantiate(CarInformation.Instance.IconCamera, IconCameraTransform).GetComponent<Camera>();
		RenderTexture rt = new RenderTexture(Globals.CAR_ICONS_SIZE.x, Globals.CAR_ICONS_SIZE.y, 24);
		cam.targetTexture = rt;
		cam.Render ();
		RenderTexture.active = rt;
		Texture2D image = new Texture2D(Globals.CAR_ICONS_SIZE.x, Globals.CAR_ICONS_SIZE.y, TextureFormat.ARGB32, false);
		image.ReadPixels(new Rect(0, 0, Globals.CAR_ICONS_SIZE.x, Globals.CAR_ICONS_SIZE.y), 0, 0);
		image.Apply();
		cam.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);
		Destroy(cam.gameObject);
		return image;
	}

	public void SetPosition(Vector3 position, Quaternion rotation) {
		transform.position = position;
		transform.rotation = rotation;
	}
}
