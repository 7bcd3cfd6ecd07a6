/*
 * Drives one tile in a decal list, which either installs a saved decal, clears the current decal,
 * or starts a new one. Awake wires the tile's own click to DecalPanel by type, and Initiaize sets
 * the type, decal, label and per-decal action buttons. UpdateButton mirrors DecalController's
 * current decal into the check mark and install button, so it must be called again whenever that
 * decal changes.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class DecalButton : MonoBehaviour
{
    public enum ButtonType
    {
        Install,
        Empty,
        Create
    }

    /// <summary>
    /// Only wired up for Install tiles; the remove and edit buttons get listeners only when the
    /// decal has no Default data.
    /// </summary>
    [SerializeField] private Button _editButton, _duplicateButton, _removeButton, _exportButton, _installButton;
    [Space]
    [SerializeField] private GameObject _installCheck;
    [SerializeField] private Image _decalImage;
    [SerializeField] private Text _customDecalText;
    [Space]
    [SerializeField] private Image _buttonImage;
    [SerializeField] private Color _normalColor, _activeColor;

    private bool _defaultDecal;
    private Animation _animation;
    private Decal _decal;
    private ButtonType _type;

    private void Awake()
    {
        _animation = GetComponent<Animation>();

        // The listener reads _type and _decal when clicked, so it follows whatever Initiaize set
        // last.
        GetComponent<Button>().onClick.AddListener(delegate
        {
            if (_type == ButtonType.Install)
            {
                // An Install tile whose decal is null or no longer in DecalLoader.Decals destroys
                // its own GameObject, and the click does nothing else.
                if (_decal == null || !DecalLoader.Decals.Contains(_decal))
                {
                    // Some issue with decals check buttons state - kostil
                    Destroy(gameObject);
                    return;
                }
            }

            switch (_type)
            {
                case ButtonType.Install:
                    // Clicking the decal that is already active calls ActiveButton with this tile
                    // instead of installing it again.
                    if (DecalPanel.instance.GetActiveDecal() == _decal) 
                        DecalPanel.instance.ActiveButton(this);
                    else 
                        DecalPanel.instance.Install(_decal);
                    break;
                case ButtonType.Empty:
                    DecalPanel.instance.Install(null);
                    break;
                case ButtonType.Create:
                    DecalPanel.instance.Create();
                    break;
                default:
                    break;
            }
        });
    }

    public void DisableButton() => _animation.Play("DecalButtonDisable");

    public void EnableButton() => _animation.Play("DecalButtonEnable");

    /// <summary>
    /// An Install tile needs a non-null decal, because decal.Default is read below; decalNumber
    /// only feeds the label of custom decals.
    /// </summary>
    public void Initiaize(ButtonType type, Decal decal = null, int decalNumber = 0)
    {
        _type = type;
        _decal = decal;

        UpdateButton();

        // Empty and Create tiles show no picture: the image is made fully transparent and the text
        // becomes the localized CLEAR or CREATE in upper case.
        if (type == ButtonType.Empty || type == ButtonType.Create)
        {
            _customDecalText.color = new Color32(255, 255, 255, 255);
            _decalImage.color = Color.clear;
            _customDecalText.text = (type == ButtonType.Empty ? ScriptLocalization.Get("CLEAR") : ScriptLocalization.Get("CREATE")).ToUpper();
        }
        else 
        {
            _defaultDecal = decal.Default != null;

            if (_defaultDecal)
            {
                _removeButton.gameObject.SetActive(false);
                _customDecalText.gameObject.SetActive(false);
                _decalImage.sprite = _decal.Default.Icon;
            }
            else
            {
                // With decalNumber 3 this yields rich text with "3" at size 22 above the
                // upper-cased LIVERY string.
                _customDecalText.text = $"<size=22>{decalNumber}</size>\n{ScriptLocalization.Get("LIVERY").ToUpper()}";

                _removeButton.onClick.AddListener(delegate
                {
                    DecalPanel.instance.Remove(_decal);
                });
                _editButton.onClick.AddListener(delegate
                {
                    DecalPanel.instance.Edit(_decal);
                });
            }

            _duplicateButton.onClick.AddListener(delegate
            {
                DecalPanel.instance.Copy(_decal);
            });
            _exportButton.onClick.AddListener(delegate
            {
                DecalPanel.instance.Export(_decal);
                DecalPanel.instance.ActiveButton(null);
            });
        }
    }

    public void UpdateButton()
    {
        // An Empty tile has a null _decal, so its check shows exactly when no decal is current; a
        // Create tile never shows it.
        _installCheck.SetActive(_decal == DecalController.instance.CurrentDecal && _type != ButtonType.Create);
        _installButton.interactable = _decal != DecalController.instance.CurrentDecal;
    }
}
