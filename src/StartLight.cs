/*
 * Shows the race-start light row and an optional info caption.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartLight : MonoBehaviour
{
    [SerializeField]
    private Image[] _lights;

    [Space]
    [SerializeField]
    private Color _disableColor;
    [SerializeField]
    private Color _enableColor;
    [SerializeField]
    private Color _greenColor;

    [Space]
    [SerializeField]
    private GameObject _infoBox;
    [SerializeField]
    private Text _infoText;

    /// <summary>
    /// Lights from index 0 up to count are lit and the rest dimmed; a count above the number of
    /// lights turns them all green. With 5 lights: 3 lights three, 5 lights all but not green, 6
    /// makes all green, and 0 or less dims all.
    /// </summary>
    public void EnableLight(int count)
    {
        if (count > _lights.Length)
        {
            foreach (Image image in _lights)
            {
                image.color = _greenColor;
            }
            return;
        }
        for (int i = 0; i < _lights.Length; i++)
        {
            _lights[i].color = (i < count) ? _enableColor : _disableColor;
        }
    }
    
    public void SetInfo(string info)
    {
        // An empty string hides the box; any other value shows it. The text is assigned either
        // way.
        _infoBox.SetActive(info != string.Empty);
        _infoText.text = info;
    }
}
