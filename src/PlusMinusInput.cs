/*
 * Keeps an int between _min and _max, shows it in _valueText and reports every change through
 * onValueChanged. Child buttons named Plus and Minus step it by _step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number between _min and _max changed in _step steps by its Plus and Minus buttons.
/// </summary>
public class PlusMinusInput : MonoBehaviour
{
    [SerializeField]
    private Text _valueText;
    [SerializeField]
    private int _min;
    [SerializeField]
    private int _max = 10;
    [SerializeField]
    private int _step = 1;

    public Action<int> onValueChanged;

    private int _value;

    public int Value
    {
        get => _value;
        set
        {
            // Every value is clamped, and the text and event update even when nothing changed;
            // with _max 10, a value of 9 and a _step of 3, Plus gives 12, which is clamped to 10.
            _value = Mathf.Clamp(value, _min, _max);
            _valueText.text = _value.ToString();
            onValueChanged?.Invoke(_value);
        }
    }

    private void Awake()
    {
        // This clamps the starting value without updating the text or raising the event.
        _value = Mathf.Clamp(_value, _min, _max);
        var plus = transform.Find("Plus");
        // Both buttons are optional, and a missing child just leaves that direction without a
        // button.
        if (plus != null)
            plus.GetComponent<Button>().onClick.AddListener(Plus);
        var minus = transform.Find("Minus");
        if (minus != null)
            minus.GetComponent<Button>().onClick.AddListener(Minus);
    }

    public void Plus()
    {
        Value += _step;
    }

    public void Minus()
    {
        Value -= _step;
    }
}
