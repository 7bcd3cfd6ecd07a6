using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window ServerList.ShopPasswordWindow shows for a room with a password: joins
/// GameModeController.RoomName once the password matches GameModeController.RoomPassword.
/// </summary>
public class RoomPasswordWindow : MonoBehaviour
{
    [SerializeField]
    private InputField _passwordField;

    public void Join()
    {
        if (_passwordField.text != GameModeController.RoomPassword)
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), ScriptLocalization.Get("PASSWORD_WRONG"));
            return;
        }
        Close();
        LoaderUI.instance.FadeIn(delegate { LoaderUI.instance.UpdateInfo("ROOM_CONNECT", true); PhotonNetwork.JoinRoom(GameModeController.RoomName); });
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
