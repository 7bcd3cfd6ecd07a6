// Stand-in for the CUIColorPicker UI colour picker component.
using System;
using UnityEngine;

public class CUIColorPicker : MonoBehaviour
{
    [SerializeField] private Color _color;
    private Action<Color> _onValueChange;

    // Setting the colour from code does not call the callback.
    public Color Color
    {
        get => _color;
        set => _color = value;
    }

    public void SetOnValueChangeCallback(Action<Color> onValueChange)
    {
        _onValueChange = onValueChange;
    }

    // Stand-in only: the player drags the picker to this colour.
    public void Pick(Color c)
    {
        _color = c;
        _onValueChange?.Invoke(c);
    }
}
