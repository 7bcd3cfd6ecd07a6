/*
 * Shows one lobby room in the server list and joins it on click. ServerList.UpdateRoomsCoroutine
 * creates the line and calls Initialize with the room's custom properties. Connect copies the
 * room's map, mode and deposit into GameModeController. It then either stops when coins are too
 * few, hands password rooms to the ServerList password window, or fades the loader in and joins by
 * room id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;

public class RoomListString : MonoBehaviour
{
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _mapText;
    [SerializeField]
    private Text _modeText;
    [SerializeField]
    private Text _playersText;
    [SerializeField]
    private Image _lock;

    private string _id;
    private string _map;
    private GameMode _mode;
    private ObscuredInt _deposit;
    private string _password;
    private Button _button;

    public void Initialize(string id, string name, string password, string map, string mode, int players, int maxplayers, int bet = 0)
    {
        _id = id;

        // Enum.Parse throws if the mode string is not a GameMode name.
        _mode = (GameMode)System.Enum.Parse(typeof(GameMode), mode);

        _deposit = bet;

        _map = map;
        _password = password;
        _nameText.text = name;
        _mapText.text = ScriptLocalization.Get("MAP_" + map.ToUpper());
        _modeText.text = ScriptLocalization.Get("MODE_" + mode.ToUpper());
        // Duel rooms show the deposit with group separators, so 25000 appears as 25,000 in an
        // English culture, in place of the player count.
        if (_mode == GameMode.Duel) { _playersText.text = _deposit.ToString("N0"); }
        else { _playersText.text = players + "/" + maxplayers; }
        if (_password != string.Empty) { _lock.gameObject.SetActive(true); }
    }

    void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(Connect);
    }

    private void Connect()
    {
        GameModeController.Online = true;
        GameModeController.Map = CarInformation.Instance.GetMap(_map);
        GameModeController.Mode = _mode;
        GameModeController.Deposit = _deposit;
        // GameModeController is already filled in at this point, so a Duel with too few coins
        // returns with those values left set.
        if (_mode == GameMode.Duel && _deposit > CoinsController.Coins)
        { return; }
        if (_password != string.Empty && ServerList.instance != null)
        {
            GameModeController.RoomName = _id;
            GameModeController.RoomPassword = _password;
            ServerList.instance.ShopPasswordWindow();
            return;
        }
        LoaderUI.instance.FadeIn(delegate { LoaderUI.instance.UpdateInfo("ROOM_CONNECT", true); PhotonNetwork.JoinRoom(_id); });
    }
}
