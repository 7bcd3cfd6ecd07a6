/*
 * Creates and replaces the player's car at this object's transform and publishes it through
 * GarageController.CurrentCar. The prefab overloads destroy the previous car, instantiate, call
 * Created and can parent the car to the spawn point. The GarageObj overloads look up the prefab by
 * name, load the saved setup and raise CarCreated. OnlineSpawn creates the car over the network
 * with saved data attached. SpawnGhost makes an extra car that is never tracked.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Object = UnityEngine.Object;

public class CarSpawner : Singleton<CarSpawner> {
    private Transform carSpawn;

    private void Awake() {
        carSpawn = gameObject.transform;
    }

    /// <summary>
    /// Clears the shared reference so nothing keeps pointing at a car destroyed with this spawner.
    /// </summary>
    private void OnDestroy() {
        GarageController.CurrentCar = null;
    }

    public void DestroyCar() {
        if (GarageController.CurrentCar != null)
            DestroyImmediate(GarageController.CurrentCar.gameObject);
    }

    public void Spawn(GameObject carPrefab, bool spawnParrent = false) {
        Spawn(carPrefab, Vector3.zero, carSpawn.rotation, spawnParrent);
    }

    public void Spawn(GameObject carPrefab, Vector3 plusPosition, Quaternion roration, bool spawnParrent = false) {
        DestroyCar();
        GarageController.CurrentCar = Instantiate(carPrefab, carSpawn.position + plusPosition, roration)
            .GetComponent<CarController>();
        GarageController.CurrentCar.Created();
        if (spawnParrent)
            GarageController.CurrentCar.transform.SetParent(carSpawn);
    }

    public void Spawn(GarageObj garageObj, bool fix = false) {
        // The fix flag is applied here, after spawning, by freezing the rigidbody's Z position.
        Spawn(garageObj, Vector3.zero, carSpawn.rotation, false);

        if (fix)
            GarageController.CurrentCar.GetRigidbody().constraints = RigidbodyConstraints.FreezePositionZ;
    }

    /// <summary>
    /// The ghost is not stored in CurrentCar and the current car is left alone. The caller gets no
    /// reference to it.
    /// </summary>
    public void SpawnGhost(GarageObj garageObj) {
        var ghostCar = Instantiate(CarInformation.Instance.GetPrefab(garageObj.Prefab), carSpawn.position,
            Quaternion.identity);
        var carController = ghostCar.GetComponent<CarController>();
        carController.Load(garageObj, false);
    }

    public void Spawn(GarageObj garageObj, Vector3 plusPosition, Quaternion roration, bool fix = false) {
        // Respawning the garage entry that is already current does nothing, and CarCreated is not
        // raised again.
        if (GarageController.CurrentCar != null && Equals(GarageController.CurrentCar.GarageObj, garageObj)) return;
        var prefabName = garageObj.Prefab;
        var prefab = CarInformation.Instance.GetPrefab(prefabName);
        Spawn(prefab, plusPosition, roration, fix);
        GarageController.CurrentCar.Load(garageObj, false);
        if (GarageController.CarCreated != null)
            GarageController.CarCreated(GarageController.CurrentCar);
    }

    public void OnlineSpawn(GarageObj garageObj) {
        OnlineSpawn(garageObj, Vector3.zero, Quaternion.Euler(0, 0, 0));
    }

    /// <summary>
    /// Unlike Spawn, this does not destroy a previous car. The position is the spawn point raised
    /// by one unit plus the offset rotated by the given rotation.
    /// </summary>
    public void OnlineSpawn(GarageObj garageObj, Vector3 plusPosition, Quaternion rotation) {
        // The instantiation data carries the bytes stored under the garage entry's ID, so remote
        // copies get the same saved setup.
        object[] param =
            {
                ObscuredPrefs.GetByteArray(garageObj.ID)
            };
        GarageController.CurrentCar = PhotonNetwork
            .Instantiate("Cars/" + garageObj.Prefab, carSpawn.position + Vector3.up + rotation * plusPosition, rotation,
                0, param).GetComponent<CarController>();
        GarageController.CurrentCar.GarageObj = garageObj;
        if (GarageController.CarCreated != null)
            GarageController.CarCreated(GarageController.CurrentCar);
    }
}
