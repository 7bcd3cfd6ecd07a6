/*
 * Builds the single-player setup screen: one instantiated button per map from CarInformation and
 * the mode buttons already placed under _modeButtonsContent. One map and one mode are selected at
 * a time. Each click callback clears the border on the previously active button and records the
 * new one. Run copies the selected values into GameModeController and loads the map's scene
 * offline.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleRunPanel : MonoBehaviour
{
    [SerializeField]
    private Transform _mapButtonsContent;
    [SerializeField]
    private Transform _modeButtonsContent;
    [SerializeField]
    private GameObject _buttonPrefab;
    [Space]
    [SerializeField]
    private Button _runButton;

    private SingleRunButton _mapActiveButton;
    private SingleRunButton _modeActiveButton;

    private void Awake()
    {
        foreach (Map map in CarInformation.Instance.Maps)
        {
            var button = Instantiate(_buttonPrefab, _mapButtonsContent).GetComponent<SingleRunButton>();
            button.Initialize(map.Name, map.LevelSprite, SingleRunButton.ButtonType.Map, map, (SingleRunButton btn) =>
            {
                _mapActiveButton.Select(false);
                btn.Select(true);

                _mapActiveButton = btn;
            });
        }
        // GetComponentInChildren returns the first button in hierarchy order, so the first map
        // becomes the default; this needs at least one map.
        _mapActiveButton = _mapButtonsContent.GetComponentInChildren<SingleRunButton>();
        _mapActiveButton.Select(true);

        foreach (var modeButton in _modeButtonsContent.GetComponentsInChildren<SingleRunButton>())
        {
            // Each mode button's GameObject name must match a GameMode member exactly, or
            // Enum.Parse throws; the parsed value is stored in the button's obj.
            var mode = (GameMode)System.Enum.Parse(typeof(GameMode), modeButton.gameObject.name);
            modeButton.Initialize(mode, (SingleRunButton btn) =>
            {
                _modeActiveButton.Select(false);
                btn.Select(true);

                _modeActiveButton = btn;
            });
            // Clears any border left on in the scene before the first mode button is chosen as the
            // default below.
            modeButton.Select(false);
        }
        _modeActiveButton = _modeButtonsContent.GetComponentInChildren<SingleRunButton>();
        _modeActiveButton.Select(true);

        _runButton.onClick.AddListener(Run);
    }

    public void Run()
    {
        // Leaves Photon if connected so the run is purely local, matching Online = false.
        if(PhotonNetwork.connectedAndReady)
        {
            PhotonNetwork.Disconnect();
        }

        GameModeController.Online = false;
        // These casts hold because Awake stored a GameMode in each mode button and a Map in each
        // map button.
        GameModeController.Mode = (GameMode)_modeActiveButton.obj;
        GameModeController.Map = (Map)_mapActiveButton.obj;

        // The scene to load is named after the map.
        LoaderUI.instance.LoadScene(GameModeController.Map.Name);
    }
}
