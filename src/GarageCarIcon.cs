using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A car in the garage list; its button makes that car the current one.
/// </summary>
public class GarageCarIcon : MonoBehaviour
{
    [SerializeField]
    private Text _name;
    [SerializeField]
    private RawImage _icon;
    [SerializeField]
    private Button _button;

    private GarageObj _garageObj;
    private Texture2D _texture;

    private void Awake()
    {
        _button.onClick.AddListener(Select);
    }

    private void OnDestroy()
    {
        if (_texture != null)
            Destroy(_texture);
    }

    public void Initilize(GarageObj garageObj)
    {
        _garageObj = garageObj;
        _name.text = CarInformation.Instance.GetPrefab(garageObj.Prefab).GetComponent<CarController>().Name;
        var path = GarageController.GetIconPath(garageObj.ID);
        if (!File.Exists(path))
            return;
        _texture = new Texture2D(2, 2);
        _texture.LoadImage(File.ReadAllBytes(path));
        _icon.texture = _texture;
    }

    private void Select()
    {
        // A car sold since the list was built (a broken save) is no longer offered.
        if (!GarageController.Garage.Contains(_garageObj))
        {
            Destroy(gameObject);
            return;
        }
        GarageController.CurrentObj = _garageObj;
        CarSpawner.instance.Spawn(_garageObj);
        GarageController.SaveGarage();
    }
}
