/*
 * Drives the room-creation form for online matches: Awake fills the mode and map dropdowns and
 * wires the inputs into private fields, and Create checks those fields and asks Photon to create a
 * hidden room. The dropdown callbacks keep _mode and _map in step with the UI, showing the deposit
 * control for Duel and the player-count control for the other modes. Create writes the chosen
 * mode, map and capped deposit into GameModeController before sending the room properties. Awake
 * must have run before Create.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using I2.Loc;
using Photon;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class RoomCreate : Photon.MonoBehaviour
{
	/// <summary>
	/// Used only outside Duel; Create always gives Duel rooms two slots.
	/// </summary>
	private ObscuredInt _playersCount = 2;

	private ObscuredInt _deposit = 0;

	private GameMode _mode = GameMode.Duel;

	[SerializeField]
	private Dropdown _modeDropdown;

	[SerializeField]
	private Dropdown _mapDropdown;

	[SerializeField]
	private PlusMinusInput _depositInput;

	[SerializeField]
	private PlusMinusInput _playersCountInput;

	[SerializeField]
	private InputField _nameField;

	[SerializeField]
	private InputField _password;

	private Map _map;

	private static string GetRandomName()
	{
		return ScriptLocalization.Get("ROOM") + " " + Tools.RandomNumbers(3);
	}

	private void OnEnable()
	{
		_password.text = string.Empty;
	}

	private void Awake()
	{
		_map = CarInformation.Instance.Maps[0];
		// _mode starts as Duel, so the first name is the localized duel label followed by the
		// local Photon player name.
		_nameField.text = _mode != GameMode.Duel ? GetRandomName() : ScriptLocalization.Get("MODE_DUEL") + ": " + PhotonNetwork.playerName;
		_playersCountInput.onValueChanged += delegate(int count)
		{
			_playersCount = count;
		};
		_depositInput.onValueChanged += delegate(int deposit)
		{
			_deposit = deposit;
		};
		// Pushes the starting deposit into the control so the UI shows it from the start.
		_depositInput.Value = (int)_deposit;
		List<string> list = new List<string>();
		for (int i = 0; i < Globals.OnlineModes.Length; i++)
		{
			list.Add(ScriptLocalization.Get("MODE_" + Globals.OnlineModes[i].ToString().ToUpper()));
		}
		_modeDropdown.AddOptions(list);
		_modeDropdown.onValueChanged.AddListener(delegate(int id)
		{
			// The dropdown index maps straight onto Globals.OnlineModes because the options were
			// added in that order.
			_mode = Globals.OnlineModes[id];
			_depositInput.transform.parent.gameObject.SetActive(_mode == GameMode.Duel);
			_playersCountInput.transform.parent.gameObject.SetActive(_mode != GameMode.Duel);
			_nameField.text = _mode != GameMode.Duel ? GetRandomName() : ScriptLocalization.Get("MODE_DUEL") + ": " + PhotonNetwork.playerName;
		});
		list.Clear();
		for (int j = 0; j < CarInformation.Instance.Maps.Length; j++)
		{
			list.Add(ScriptLocalization.Get("MAP_" + CarInformation.Instance.Maps[j].Name.ToUpper()));
		}
		_mapDropdown.AddOptions(list);
		_mapDropdown.onValueChanged.AddListener(delegate(int id)
		{
			// Same index mapping as for modes, since the map options follow
			// CarInformation.Instance.Maps order.
			_map = CarInformation.Instance.Maps[id];
		});
		list.Clear();
	}

	public void Create()
	{
		string displayName = _nameField.text;
		if (displayName == string.Empty)
		{
			PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR").ToUpper(), ScriptLocalization.Get("ROOM_NAME_EMPTY"));
			return;
		}
		if (BadWords.Check(displayName))
		{
			PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR").ToUpper(), ScriptLocalization.Get("ROOM_NAME_BADWORD"));
			return;
		}
		// The Photon room id is the MD5 of the current UTC time plus the display name,
		// Base64-encoded. Two rooms with the same display name therefore get different ids, while
		// the readable name travels in the displayname property.
		string roomName = DateTime.UtcNow.ToString(CultureInfo.CurrentCulture) + displayName;
		byte[] hash;
		using (MD5 md5 = MD5.Create())
		{
			md5.Initialize();
			md5.ComputeHash(Encoding.UTF8.GetBytes(roomName));
			hash = md5.Hash;
		}
		roomName = Convert.ToBase64String(hash);
		// The coin balance is checked only in Duel mode.
		if (_mode == GameMode.Duel && (int)_deposit > CoinsController.Coins)
		{
			PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR").ToUpper(), ScriptLocalization.Get("DEPOSIT_ERROR"));
			return;
		}
		GameModeController.Online = true;
		GameModeController.Mode = _mode;
		GameModeController.Map = _map;
		// The deposit is clamped to Globals.MAX_DEPOSIT. If that were 500, a deposit of 800 would
		// be stored as 500.
		GameModeController.Deposit = (int)_deposit > Globals.MAX_DEPOSIT ? (ObscuredInt)Globals.MAX_DEPOSIT : _deposit;
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.MaxPlayers = _mode != GameMode.Duel ? (byte)(int)_playersCount : (byte)2;
		// IsVisible false keeps the room out of the lobby room list.
		roomOptions.IsVisible = false;
		roomOptions.PublishUserId = true;
		roomOptions.CustomRoomProperties = new Hashtable();
		roomOptions.CustomRoomProperties.Add("displayname", displayName);
		roomOptions.CustomRoomProperties.Add("map", GameModeController.Map.Name);
		roomOptions.CustomRoomProperties.Add("mode", GameModeController.Mode.ToString());
		roomOptions.CustomRoomProperties.Add("deposit", (int)GameModeController.Deposit);
		roomOptions.CustomRoomProperties.Add("password", _password.text);
		// Only these keys are exposed to clients in the lobby.
		roomOptions.CustomRoomPropertiesForLobby = new string[]
		{
			"map",
			"mode",
			"deposit",
			"password",
			"displayname"
		};
		// Room creation is asynchronous in Photon, so this method only shows a loading message and
		// does not wait for the outcome.
		PhotonNetwork.CreateRoom(roomName, roomOptions, null);
		LoaderUI.instance.ShowInfo(ScriptLocalization.Get("ROOM_CREATE"));
	}
}
