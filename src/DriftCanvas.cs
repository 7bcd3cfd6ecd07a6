/*
 * Drives the drift HUD: it formats score text with colored rich-text tags, plays show and hide
 * animations, and scales a distance bar. Awake caches the hex colors and the bar's full width and
 * hides the panel before the update methods use them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DriftCanvas : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _driftScoreText;
    [SerializeField, Space]
    private Color _scoreColor = Color.blue;
    [SerializeField]
    private Color _factorColor = Color.yellow;

    [SerializeField]
    private GameObject _distanceMetter;

    [SerializeField]
    private RectTransform _distanceSlider;

    public  Animation driftInfoAnimation;

    private string _scoreHexColor;
    private string _factorHexColor;
    private bool driftNow = false;
    private float sliderWidth = 0f;

    private void Awake()
    {
        // Colors are converted once here; the UpdateScore methods insert these hex strings into
        // TextMeshPro color tags.
        _scoreHexColor = ColorUtility.ToHtmlStringRGB(_scoreColor);
        _factorHexColor = ColorUtility.ToHtmlStringRGB(_factorColor);
        // The animated panel's image and text start fully transparent, so only the animations make
        // them visible.
        SetGUIAlpha(0f);
        // The full width is captured before any resize, because UpdateDistance scales from it.
        sliderWidth = _distanceSlider.sizeDelta.x;

        _distanceMetter.SetActive(false);
    }

    public void ShowInfo(bool enable)
    {
        // The animation is skipped only in online freeride.
        if (!GameModeController.Online || GameModeController.Mode != GameMode.Freeride)
        {
            driftInfoAnimation.Play(enable ? "DriftEnable" : "DriftDisable");
        }
    }

    public void UpdateScore(int score, int factor)
    {
        // Score 12345 with factor 3 renders as "DRIFT 12,345 X3", with DRIFT in the score color
        // and the multiplier in the factor color; the group separator follows the current culture.
        _driftScoreText.text = string.Format("<#{1}>DRIFT</color> {0:N0} <#{3}>X{2}", score, _scoreHexColor, factor, _factorHexColor);
    }

    public void UpdateScore(double second)
    {
        // N0 rounds to a whole number, so 4.6 seconds shows as "5 SEC".
        _driftScoreText.text = string.Format("<#{1}>DRIFT</color> {0:N0} <#{2}>SEC", second, _scoreHexColor, _factorHexColor);
    }

    public void UpdateDistance(float distance)
    {
        var size = _distanceSlider.sizeDelta;

        distance -= Globals.GREAT_DISTANCE;
        // The bar fills only over the second stretch of GREAT_DISTANCE (G). Up to G it shows
        // empty, at 1.5G half full, and at 2G or more full.
        size.x = sliderWidth * Mathf.Clamp(distance, 0f, Globals.GREAT_DISTANCE) / Globals.GREAT_DISTANCE;
        _distanceSlider.sizeDelta = size;
    }

    public void HideDistance()
    {
        _distanceMetter.SetActive(false);
    }

    public void SetMode(DriftManager.Mode mode)
    {
        // The distance meter is shown only in Slave mode.
        _distanceMetter.SetActive(mode == DriftManager.Mode.Slave);
    }

    private void SetGUIAlpha(float alpha)
    {
        // Expects an Image on the animation's object and a TextMeshProUGUI on it or on a child.
        Graphic graphic = driftInfoAnimation.GetComponent<Image>();
        Color c = graphic.color;
        c.a = alpha;
        graphic.color = c;
        graphic = driftInfoAnimation.GetComponentInChildren<TextMeshProUGUI>();
        c = graphic.color;
        c.a = alpha;
        graphic.color = c;
    }
}
