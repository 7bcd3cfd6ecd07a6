/*
 * UI swatch that shows a material number over a colored image. Setting color recolors the image
 * and gives the number a contrasting color from Tools.InvertColorGray. Initialize shows the
 * zero-based id as a one-based number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorPattern : MonoBehaviour
{
    [SerializeField]
    private Text    _materialNumber;
    [SerializeField]
    private Image   _colorImage;

    private Color _color;
    public Color color
    {
        get => _color;
        set
        {
            _color = value;
            _colorImage.color = value;
            _materialNumber.color = Tools.InvertColorGray(_color);
        }
    }

    public void Initialize(int matid, Color color)
    {
        _materialNumber.text = (matid + 1).ToString();
        this.color = color;
    }

    public void Select()
    {
    }

    public void Deselect()
    {
    }
}
