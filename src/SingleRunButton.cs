/*
 * One selectable entry in the single-run map or mode lists. It keeps an arbitrary id in obj,
 * passes itself to a click callback and shows a border when selected.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SingleRunButton : MonoBehaviour
{
    public enum ButtonType
    {
        Map,
        Mode
    }

    [SerializeField]
    private Image _buttonImage;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private GameObject _selectBorder;

    public ButtonType _ButtonType;
    public object obj;
    

    public void Initialize(string name, Sprite sprite, ButtonType type, object id, Action<SingleRunButton> onClick)
    {
        // The localization key joins the type and name in upper case, so Map with "city" looks up
        // "MAP_CITY"; the translated text is upper-cased as well.
        _name.text = ScriptLocalization.Get((type + "_" + name).ToUpper()).ToUpper();
        _buttonImage.sprite = sprite;
        _ButtonType = type;
        Initialize(id, onClick);
    }

    /// <summary>
    /// Used on its own for buttons already in the scene, which keep their label and sprite.
    /// AddListener adds rather than replaces, so a second call makes one click run both callbacks.
    /// </summary>
    public void Initialize(object id, Action<SingleRunButton> onClick)
    {
        obj = id;
        GetComponent<Button>().onClick.AddListener(() =>
        {
            onClick(this);
        });
    }

    public void Select(bool enable)
    {
        _selectBorder.SetActive(enable);
    }
}
