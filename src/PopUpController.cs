using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message window. Confirm shows only with a confirm action; Cancel (OK when alone) always. Each
/// button closes the window, then runs its action.
/// </summary>
public class PopUpController : Singleton<PopUpController>
{
    [SerializeField]
    private GameObject _window;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Button _confirm;
    [SerializeField]
    private Button _cancel;

    private Action _onCancel;
    private Action _onConfirm;

    private void Awake()
    {
        _confirm.onClick.AddListener(() => Close(_onConfirm));
        _cancel.onClick.AddListener(() => Close(_onCancel));
    }

    public void ShowPopUp(string title, string text, Action cancel = null, Action confirm = null)
    {
        _title.text = title;
        _text.text = text;
        _onCancel = cancel;
        _onConfirm = confirm;
        _confirm.gameObject.SetActive(confirm != null);
        _window.SetActive(true);
    }

    private void Close(Action action)
    {
        _window.SetActive(false);
        action?.Invoke();
    }
}
