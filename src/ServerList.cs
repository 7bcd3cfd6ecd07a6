/*
 * Drives the online lobby screen: it connects to Photon, joins the lobby, lists rooms filtered by
 * the mode and map dropdowns, and reacts to join, create and connection failures. Three blockers
 * show the connection State, and the _enableOnConnected controls stay disabled until
 * OnJoinedLobby. Each refresh runs UpdateRoomsCoroutine, which rebuilds the RoomListString lines.
 * A clicked line sets GameModeController and joins, and OnJoinedRoom then loads that map's scene.
 */
using Photon;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class ServerList : Photon.MonoBehaviour
{
    /// <summary>
    /// Each value turns on exactly one of the wait, server list and try-again blockers in
    /// ConnectStateUpdate.
    /// </summary>
    private enum State
    {
        Connect,
        Connected,
        Disconect
    }

    [SerializeField]
    private GameObject _waitBlocker;
    [SerializeField]
    private GameObject _tryAgainBlocker;
    [SerializeField]
    private GameObject _serverList;

    [Space]
    [SerializeField]
    private Transform _roomListTransform;
    [SerializeField]
    private GameObject _linePrefab;
    private readonly List<GameObject> _lines = new List<GameObject>();

    [Space]
    [SerializeField]
    private Dropdown _modeDropdown;
    [SerializeField]
    private Dropdown _mapsDropdown;
    /// <summary>
    /// Dropdown indexes in which 0 is the '---' entry meaning no filter; any other value is one
    /// past the array index.
    /// </summary>
    private int _mode;
    private int _map;

    [Space]
    [SerializeField]
    private Text _playersCount;

    [Space]
    [SerializeField]
    private GameObject _passwordWindow;

    [Header("Windows")]
    [SerializeField]
    private FadeBackgroundAnimation _roomCreate;


    [SerializeField]
    private Selectable[] _enableOnConnected;


    /// <summary>
    /// Set in Awake, so it refers to the ServerList that woke most recently; room lines use it to
    /// open the password window.
    /// </summary>
    public static ServerList instance { get; private set; }

    private Coroutine _getRooms;

    private void Awake()
    {
        instance = this;
        InitializeDropdown();
        // With this on, clients in a room load the same scene as the master client through
        // PhotonNetwork.LoadLevel.
        PhotonNetwork.automaticallySyncScene = true;
    }

    private void InitializeDropdown()
    {
        // Modes
        List<string> options = new List<string>();
        // The leading '---' entry shifts every option by one, which UpdateRoomsCoroutine undoes
        // with _mode - 1 and _map - 1.
        options.Add("---");
        for (int i = 0; i < Globals.OnlineModes.Length; i++)
        { options.Add(I2.Loc.ScriptLocalization.Get("MODE_" + Globals.OnlineModes[i].ToString().ToUpper())); }
        _modeDropdown.AddOptions(options);
        _modeDropdown.onValueChanged.AddListener(delegate (int id)
        {
            _mode = id;
            UpdateRooms();
        });

        // Maps
        options.Clear();
        options.Add("---");
        for (int i = 0; i < CarInformation.Instance.Maps.Length; i++)
        { options.Add(I2.Loc.ScriptLocalization.Get("MAP_" + CarInformation.Instance.Maps[i].Name.ToUpper())); }
        _mapsDropdown.AddOptions(options);
        _mapsDropdown.onValueChanged.AddListener(delegate (int id)
        {
            _map = id;
            UpdateRooms();
        });
        options.Clear();
    }

    private void OnEnable()
    {
        ConnectStateUpdate(State.Connect);
        EnableSelectable(false);
        if (PhotonNetwork.connectedAndReady)
        {
            PhotonNetwork.JoinLobby();
        }
        else
        {
            // In any other connecting state nothing is called here, and the wait blocker stays up
            // until a Photon callback arrives.
            if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated)
            {
                EnableSelectable(false);
                // The game version combines the app version and Globals.ONLINE_VERSION; Photon
                // matches players only within the same game version.
                PhotonNetwork.ConnectUsingSettings(Application.version + "_" + Globals.ONLINE_VERSION);
            }
        }
    }

    public void OnConnectedToMaster()
    {
        Debug.Log("As OnConnectedToMaster() got called, the PhotonServerSetting.AutoJoinLobby must be off. Joining lobby by calling PhotonNetwork.JoinLobby().");
        ConnectStateUpdate(State.Connect);
        PhotonNetwork.JoinLobby();
    }

    private void ConnectStateUpdate(State state)
    {
        _waitBlocker.SetActive(state == State.Connect);
        _serverList.SetActive(state == State.Connected);
        _tryAgainBlocker.SetActive(state == State.Disconect);
    }

    private void EnableSelectable(bool enable)
    {
        foreach (Selectable s in _enableOnConnected)
        { s.interactable = enable; }
    }

    public void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby, update rooms list.");
        UpdateRooms();
        // Cancelling first keeps repeated lobby joins from stacking several five-second refresh
        // loops.
        CancelInvoke("RefreshPlayersCount");
        InvokeRepeating("RefreshPlayersCount", 0, 5.0f);
        ConnectStateUpdate(State.Connected);
        EnableSelectable(true);
    }

    private void RefreshPlayersCount()
    { _playersCount.text = I2.Loc.ScriptLocalization.Get("PLAYERS_COUNT_NETWORK").ToUpper() + " " + PhotonNetwork.countOfPlayers; }

    private IEnumerator UpdateRoomsCoroutine()
    {
        foreach (GameObject line in _lines)
        { Destroy(line); }
        _lines.Clear();

        // Polls every 0.1 s of real time, unaffected by timeScale, until the room list is
        // non-empty.
        while (PhotonNetwork.GetRoomList().Length == 0)
        { yield return new WaitForSecondsRealtime(0.1f); }

        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        // For example, map index 2 filters on Maps[1].Name, while index 0 gives an empty filter
        // that lets every room through.
        string mapFilter = _map == 0 ? string.Empty : CarInformation.Instance.Maps[_map - 1].Name;
        string modeFilter = _mode == 0 ? string.Empty : Globals.OnlineModes[_mode - 1].ToString();
        foreach (RoomInfo room in rooms)
        {
            string name = (string)room.CustomProperties["displayname"];
            string map = (string)room.CustomProperties["map"];
            if (mapFilter != string.Empty && map != mapFilter) { continue; }
            string mode = (string)room.CustomProperties["mode"];
            if (modeFilter != string.Empty && mode != modeFilter) { continue; }
            // The deposit property must be present as an int, or this unboxing throws.
            int deposit = (int)room.CustomProperties["deposit"];
            string password = (string)room.CustomProperties["password"];

            GameObject insLine = Instantiate(_linePrefab, _roomListTransform);
            insLine.GetComponent<RoomListString>().Initialize(room.Name, name, password, map, mode, room.PlayerCount, room.MaxPlayers, deposit);
            _lines.Add(insLine);
            // One line is built per frame.
            yield return null;
        }
    }

    public void UpdateRooms()
    {
        if (!PhotonNetwork.insideLobby)
        { return; }

        // Only one rebuild runs at a time; a stopped run's lines stay in _lines and are destroyed
        // when the next run starts.
        if (_getRooms != null) { StopCoroutine(_getRooms); }
        _getRooms = StartCoroutine(UpdateRoomsCoroutine());
    }

    public void Back()
    {
        if (_getRooms != null)
        { StopCoroutine(_getRooms); }
        if (PhotonNetwork.insideLobby)
        { PhotonNetwork.LeaveLobby(); }
        PanelViewQueue.instance.Hide();
    }

    public void OnJoinedRoom()
    {
        LoaderUI.instance.HideInfo();
        // Loads the scene named by GameModeController.Map, which RoomListString.Connect sets
        // before joining.
        LoaderUI.instance.LoadSceneAndWaitOnline(GameModeController.Map.Name);
    }

    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    { ShowError((I2.Loc.ScriptLocalization.Get("ROOM_JOIN_ERROR") + codeAndMsg[0]).ToUpper()); }

    public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    { ShowError((I2.Loc.ScriptLocalization.Get("ROOM_CREATE_ERROR") + codeAndMsg[0]).ToUpper()); }

    public void OnFailedToConnectToPhoton(DisconnectCause cause)
    { ShowError(I2.Loc.ScriptLocalization.Get("CONNECT_FAILED").ToUpper()); }

    public void OnDisconnectedFromPhoton()
    {
        EnableSelectable(false);
        ConnectStateUpdate(State.Disconect);
        // A disconnect also closes the room creation window if it is open.
        if (_roomCreate.gameObject.activeInHierarchy)
            _roomCreate.Hide();
    }

    public void TryAgain()
    {
        // Only a fresh peer reconnects, and only a master connection rejoins the lobby; in other
        // states the wait blocker is shown and later callbacks decide the outcome.
        if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated)
            PhotonNetwork.ConnectUsingSettings(Application.version + "_" + Globals.ONLINE_VERSION);
        else if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
            PhotonNetwork.JoinLobby();
        ConnectStateUpdate(State.Connect);
    }

    private void ShowError(string description)
    {
        LoaderUI.instance.HideInfo();
        LoaderUI.instance.FadeOut(null);
        PopUpController.instance.ShowPopUp(I2.Loc.ScriptLocalization.Get("ERROR"), description, null);
    }

    public void ShopPasswordWindow()
    { _passwordWindow.SetActive(true); }
}
