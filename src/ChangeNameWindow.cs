/*
 * Lets the player edit their display name. The field is filled with the current name on enable.
 * SetName checks the text and requests the update, and the callback writes the name back and hides
 * the window.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNameWindow : MonoBehaviour
{
    [SerializeField]
    private InputField _inputField;

    FadeBackgroundAnimation _animation;

    void Awake()
    {
         _animation = gameObject.GetComponent<FadeBackgroundAnimation>();  
    }

    private void OnEnable()
    {
        _inputField.text = PlayFabController.UserTitleInfo.DisplayName;
    }

    void NameChanged(string name)
    {
        _inputField.text = name;
        _animation.Hide();
    }

    public void SetName()
    {
        string name = _inputField.text;

        // An unchanged name returns without a request or a popup.
        if (PlayFabController.UserTitleInfo.DisplayName == name)
            return;

        // Empty names and names flagged by BadWords show a localized error and send no request.
        if (string.IsNullOrEmpty(name) || BadWords.Check(name))
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), ScriptLocalization.Get("CHANGE_NAME_ERROR"), null);
            return;
        }

        PlayFabController.UpdateName(name, NameChanged);
    }
}
