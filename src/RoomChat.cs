/*
 * Runs the in-room text chat over Photon. SendMessage raises event 100 to every player, including
 * the sender, carrying the sender's user id, name, color and text. OnEvent turns each received
 * event into a ChatMessage and shows it through ReceiveChatMessage. Join and leave callbacks post
 * localized system lines through the same path and refresh the player counter. Shown lines live in
 * a queue capped at MaxMessages, and the oldest is destroyed first. The component only works when
 * Awake runs inside a room; otherwise it disables itself and never subscribes to events.
 */
using Photon;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class RoomChat : Photon.MonoBehaviour
{
    /// <summary>
    /// Palette for the random name color; the int overload of RandomRange in Awake excludes its
    /// upper bound, so it can pick any entry.
    /// </summary>
    private static readonly Color[] _Colors = new Color[]
    {
        Color.blue,
        Color.green,
        Color.cyan,
        Color.magenta,
        Color.red,
        Color.white,
        Color.yellow,
    };

    [SerializeField]
    private InputField _messageBoxField;
    [SerializeField]
    private Transform _messageBoxTransform;
    [SerializeField]
    private Text _roomName;
    [SerializeField]
    private Text _playersCount;
    [SerializeField]
    private GameObject _messagePrefab;
    /// <summary>
    /// Message objects in display order; the head is the oldest and the first to be destroyed.
    /// </summary>
    private readonly Queue<GameObject> _messagesQueue = new Queue<GameObject>();
    /// <summary>
    /// Holds six hex digits without '#', as ToHtmlStringRGB returns them, which is why the format
    /// strings add the '#'.
    /// </summary>
    private string _clientColor;
    private const int MaxMessages = 5;

    private void Awake()
    {
        if (!PhotonNetwork.inRoom)
        {
            enabled = false;
            return;
        }

        PhotonNetwork.OnEventCall += OnEvent;
        UpdatePlayersCount();
        Color clientColor = _Colors[Random.RandomRange(0, _Colors.Length)];
        _clientColor = ColorUtility.ToHtmlStringRGB(clientColor);
        _roomName.text = (string)PhotonNetwork.room.CustomProperties["displayname"];
    }

    public void OnDestroy()
    {
        PhotonNetwork.OnEventCall -= OnEvent;
    }

    public void SendMessage()
    {
        if (string.IsNullOrEmpty(_messageBoxField.text) ||
               !PhotonNetwork.inRoom ||
               BadWords.Check(_messageBoxField.text))
        {
            return;
        }

        string[] content = { PhotonNetwork.player.UserId, PhotonNetwork.playerName, _clientColor, _messageBoxField.text };
        // Receivers All includes the sender, so a player's own message appears only when the event
        // comes back through OnEvent.
        PhotonNetwork.RaiseEvent(100, content, true, new RaiseEventOptions() { Receivers = ReceiverGroup.All });
        _messageBoxField.text = string.Empty;
    }

    private void ReceiveChatMessage(ChatMessage message)
    {
        // When five lines are already shown, the oldest is destroyed before the new one is added,
        // so the sixth message removes the first.
        if (_messagesQueue.Count >= MaxMessages)
        {
            Destroy(_messagesQueue.Dequeue());
        }

        GameObject msg = Instantiate(_messagePrefab, _messageBoxTransform);
        msg.GetComponent<Text>().text = message.Message;
        _messagesQueue.Enqueue(msg);
    }

    public void OnEvent(byte eventCode, object content, int senderId)
    {
        if(eventCode != 100) { return; }

        // The content order must match SendMessage: index 0 is the user id, 1 the name, 2 the
        // color and 3 the text.
        ChatMessage message = new ChatMessage((string[])content);
        ReceiveChatMessage(message);
    }

    private void UpdatePlayersCount()
    {
        _playersCount.text =
            I2.Loc.ScriptLocalization.Get("PLAYERS_COUNT").ToUpper() + ": "
            + PhotonNetwork.room.PlayerCount
            + "/"
            + PhotonNetwork.room.MaxPlayers;
    }

    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        UpdatePlayersCount();
        ChatMessage message = new ChatMessage(I2.Loc.ScriptLocalization.Get("SYSTEM_NAME"), I2.Loc.ScriptLocalization.Get("PLAYER_CONNECTED").Replace("<name>", player.NickName));
        ReceiveChatMessage(message);
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        UpdatePlayersCount();
        ChatMessage message = new ChatMessage(I2.Loc.ScriptLocalization.Get("SYSTEM_NAME"), I2.Loc.ScriptLocalization.Get("PLAYER_DISCONNECTED").Replace("<name>", player.NickName));
        ReceiveChatMessage(message);
    }

    public class ChatMessage
    {
        public string UserID;
        public string Message;

        public ChatMessage(string name, string message)
        {
            UserID = string.Empty;
            // System lines always use white for the name and carry an empty user id.
            Message = string.Format("<color=#{1}>{0}</color>: {2}", name, "FFFFFF", message);
        }

        public ChatMessage(string[] content)
        {
            UserID = content[0];
            Message = string.Format("<color=#{1}>{0}</color>: {2}", content[1], content[2], content[3]);
        }
    }
}
