/*
 * Holds shared game assets and lookup tables in a ScriptableObject loaded from Resources. Load
 * fills two tables once: a wheel-ID-to-resource-name table parsed from a text asset, and the car
 * prefabs keyed by asset name. The prefab and wheel getters call Load lazily when their table is
 * empty. The map and leaderboard lookups search the serialized Maps array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "CarInformation", menuName = "Car Info")]
public class CarInformation : ScriptableObject {
    private static CarInformation instance;
    private readonly Dictionary<string, GameObject> _carDict = new Dictionary<string, GameObject>();
    private Dictionary<int, string> _wheelsID;

    [Space] public DefaultDecal[] DefaultDecals;

    [Space] public GameObject IconCamera;
    public GameObject SystemObject;
    public GameObject Numberplate;
    public Material ColorBake;
    public AudioMixer AudioMixer;
    public AudioMixerGroup AudioMixerGroup;
    [Space] public Map[] Maps;

    public static CarInformation Instance {
        get {
            if (instance != null) return instance;
            // The loaded asset is cached in the static field, so later reads skip Resources.Load.
            return instance = Resources.Load("Assets/CarInformation") as CarInformation;
        }
    }

    public void Load() {
        // A non-empty car table marks the data as loaded, so repeat calls return at once.
        if (_carDict.Count != 0) return;
        instance = Resources.Load("Assets/CarInformation") as CarInformation;
        var asset = Resources.Load("Data/Wheels") as TextAsset;
        // Each non-empty line is split on '=' into an integer ID and a resource name, so "3=Sport"
        // maps 3 to "Sport". A duplicate ID makes ToDictionary throw, and a line without '=' fails
        // on split[1].
        _wheelsID = asset.text.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries)
            .Select(wheelStr => wheelStr.Split('='))
            .ToDictionary(split => Convert.ToInt32(split[0]), split => split[1]);
        Resources.UnloadAsset(asset);
        // Prefabs are keyed by asset name, so two cars with the same name make Add throw.
        foreach (var carAsset in Resources.LoadAll("Cars"))
            _carDict.Add(carAsset.name, (GameObject) carAsset);
    }

    /// <summary>
    /// Return score table ID for current scene.
    /// </summary>
    /// <returns>Score table ID.</returns>
    public string GetLeaderboardID() {
        // When the stored map has no score board IDs, the map is resolved from the active scene
        // name and stored back before the lookup.
        if (GameModeController.Map.ScoreBoardIds == null)
            GameModeController.Map = GetMap();
        return GetLeaderboardID(GameModeController.Map, GameModeController.Mode);
    }

    public string GetLeaderboardID(Map map, GameMode mode) {
        // Single throws unless exactly one entry matches the mode. The GetMap overloads below
        // apply the same rule to map names.
        return map.ScoreBoardIds.Single(scoreId => scoreId.Mode == mode).ID;
    }

    public Map GetMap() {
        var scene = SceneManager.GetActiveScene().name;
        return Maps.Single(m => m.Name == scene);
    }

    public Map GetMap(string map) {
        return Maps.Single(m => m.Name == map);
    }

    public GameObject GetPrefab(string carname) {
        if (_carDict.Count == 0)
            Load();
        // An unknown car name throws KeyNotFoundException from the indexer.
        return _carDict[carname];
    }

    public GameObject GetWheel(int index) {
        if (_wheelsID == null)
            Load();
        // The wheel is loaded from Resources/Wheels by its mapped name. If the resource is
        // missing, the as cast yields null, which callers must check.
        return Resources.Load("Wheels/" + _wheelsID[index]) as GameObject;
    }

    public int WheelsCount() {
        if (_wheelsID == null)
            Load();
        return _wheelsID.Count;
    }
}
