/*
 * Runs the decal editing view: it orbits the main camera around CentralPoint from touch gestures
 * and paints or erases on colliders tagged Decal. Enabling it switches DecalController into edit
 * mode and copies the orbit state from GarageOrbitCamera. Each frame Update either paints, when
 * the move toggle is off and the pointer is not over the HUD, or turns one, two or three touches
 * into orbit, zoom or pan. LateUpdate then places the camera from those values. The brush settings
 * sliders, colour picker and loaded images all edit the shared Brush and mirror it into a preview
 * material.
 */
using UnityEngine;
using UnityEngine.UI;
using Es.InkPainter;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class DecalCamera : MonoBehaviour
{
    [SerializeField] protected Camera _mainCamera;
    [SerializeField] GarageOrbitCamera _garageOrbitCamera;
    public Transform CentralPoint;

    [SerializeField] private Toggle _cameraMoveToggle;
    [SerializeField] private GameObject _toolsPanel;
    [Header("Tools Toggles")]
    [SerializeField] private Toggle  _brushColorToggle;
    [SerializeField] private Toggle _eraseToggle;
    [Header("Tools Buttons")]
    [SerializeField] private Button _colorButton;
    [Space]

    [Space(5)]
    [SerializeField] protected float _distance = 5.0f;
    [SerializeField] protected float _zoomSpeed = 1f;
    [SerializeField] protected float _maxDistance = 5f;
    [SerializeField] protected float _minDistance = 2f;

    [Space(5)]
    [SerializeField] protected float _orbitXSpeed = 1.0f;
    [SerializeField] protected float _orbitYSpeed = 1.0f;

    [Space(5)]
    [SerializeField] protected float _maxOrbitY = 40f;
    [SerializeField] protected float _minOrbitY = -10f;

    [Space(10)]
    [SerializeField] protected float _startOrbitX = 90;
    [SerializeField] protected float _startOrbitY = 5;

    [Space(5)]
    [SerializeField] protected Vector2 _startOffset;

    [SerializeField] protected float _maxOffsetX;
    [SerializeField] protected float _minOffsetX;
    [SerializeField] protected float _maxOffsetY;
    [SerializeField] protected float _minOffsetY;
    [SerializeField] protected float _offsetSpeed;

    [Space]
    [ShowOnly]
    [SerializeField] protected float _cameraOffsetX;
    [ShowOnly]
    [SerializeField] protected float _cameraOffsetY;

    [Space]
    [ShowOnly]
    [SerializeField] private float _orbitX;
    [ShowOnly]
    [SerializeField] private float _orbitY;

    private Transform _cameraTransform;
    /// <summary>
    /// _camerFix is the inverse of the camera-move toggle: while true the tools panel shows, taps
    /// paint, and touch camera control is off.
    /// </summary>
    private bool _camerFix, _erase;

    private InkCanvasMaterial _inkCanvas;
    [SerializeField] private Brush brush;
    [SerializeField] private CUIColorPicker _colorPicker;

    [Space]
    [SerializeField] private Slider _scaleSlider;
    [SerializeField] private Slider _rotationSlider;
    [SerializeField] private Text _scaleValue;
    [SerializeField] private Text _rotationValue;

    [Space]
    [SerializeField] private RawImage _brushImage;
    [SerializeField] private Image _colorImage;

    private Material _brushMaterial;
    private bool _touchHUD;
    private Texture2D _loadedBrush;

    /// <summary>
    /// Starts from the garage camera's orbit angles and distance; the X offset is reset to 0 and
    /// the Y offset to the start value.
    /// </summary>
    private void OnEnable()
    {
        DecalController.instance.EditMode(true);

        _cameraMoveToggle.isOn = false;
        _garageOrbitCamera.EnableCameraMove = false;
        _orbitX = _garageOrbitCamera._orbitX;
        _orbitY = _garageOrbitCamera._orbitY;
        _distance = _garageOrbitCamera._distance;
        _cameraOffsetX = 0;
        _cameraOffsetY = _startOffset.y;
    }

    private void DisableEdit()
    {
        _garageOrbitCamera.EnableCameraMove = true;
        DecalController.instance.EditMode(false);
    }

    private void OnDestroy()
    {
        if (_loadedBrush != null)
            Destroy(_loadedBrush);
    }

    /// <summary>
    /// Puts the preview shader properties back to neutral: zoom 1, rotation 0, full fade and a
    /// clear fill colour.
    /// </summary>
    private void MaterialInit()
    {
        _brushMaterial = _brushImage.material;
        _brushMaterial.SetFloat("ZoomUV_Zoom_1", 1);
        _brushMaterial.SetFloat("RotationUV_Rotation_1", 0);
        _brushMaterial.SetFloat("_SpriteFade", 1);
        _brushMaterial.SetColor("_FillColor_Color_1", Color.clear);
    }

    private void Awake()
    {
        MaterialInit();
        _cameraTransform = _mainCamera.transform;
        _cameraMoveToggle.onValueChanged.AddListener(delegate(bool v)
        {
            _camerFix = !v;
            _toolsPanel.SetActive(!v);
        });
        _cameraMoveToggle.isOn = _camerFix;

        _brushColorToggle.onValueChanged.AddListener(UseBrushColor);
        _eraseToggle.onValueChanged.AddListener(Erase);

        _inkCanvas = GetComponent<InkCanvasMaterial>();

        // The label shows the scale divided by 0.02, so a scale of 0.05 reads "2.50".
        _scaleValue.text = (brush.Scale / 0.02).ToString("N2");
        _rotationValue.text = "0";

        _scaleSlider.value = brush.Scale;
        _scaleSlider.onValueChanged.AddListener(delegate (float f)
        {
            brush.Scale = f;
            _scaleValue.text = (f / 0.02).ToString("N2");

            // The preview zoom falls as the scale grows: f = 0.05 gives 2.2 - 0.5 = 1.7.
            _brushMaterial.SetFloat("ZoomUV_Zoom_1", 2.2f - f * 10);
        });

        _rotationSlider.value = brush.RotateAngle;
        _rotationSlider.onValueChanged.AddListener(delegate (float f)
        {
            // Negative slider angles are wrapped for the brush, so -30 is stored as 330, while the
            // label and preview keep -30.
            brush.RotateAngle = f < 0 ? 360 + f : f;
            _rotationValue.text = f.ToString("N0");

            _brushMaterial.SetFloat("RotationUV_Rotation_1", f);
        });

        _brushImage.texture = brush.BrushTexture;

        _colorPicker.SetOnValueChangeCallback(SetNewColor);
        _colorPicker.Color = brush.Color;
    }

    private void SetNewColor(Color color)
    {
        brush.Color = color;

        // The preview fill is always opaque; the colour's alpha goes into _SpriteFade instead, and
        // only in UseColor mode.
        Color texColor = color;
        texColor.a = 1;
        if (brush.ColorBlending == Brush.ColorBlendType.UseColor)
        {
            _brushMaterial.SetColor("_FillColor_Color_1", texColor);
            _brushMaterial.SetFloat("_SpriteFade", color.a);
        }
        _colorImage.color = brush.Color;
    }

    /// <summary>
    /// Any UI raycast hit on a layer other than 12 counts as HUD; hits only on layer 12 do not
    /// block input.
    /// </summary>
    private bool TouchedHUD(Vector3 screenPosition)
    {
        PointerEventData ped = new PointerEventData(EventSystem.current);
        ped.position = screenPosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(ped, results);

        bool hud = false;
        foreach (var res in results)
        {
            if (res.gameObject.layer != 12)
            {
                hud = true;
                break;
            }
        }
        return hud;
    }

    private void Update()
    {
        _touchHUD = TouchedHUD(Input.mousePosition);

        // Paints once per press of the primary button, not while it is held, and only when the ray
        // hits a collider tagged Decal.
        if (Input.GetMouseButtonDown(0) && !_touchHUD && _camerFix)
        {
            RaycastHit hit;
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                return;
            if (!hit.collider.CompareTag("Decal"))
                return;

            if (_erase)
                _inkCanvas.Erase(brush, hit);
            else 
                _inkCanvas.Paint(brush, hit);
        }

        // Camera gestures are skipped while painting is enabled or the pointer is over HUD; four
        // or more touches do nothing.
        if (_camerFix || _touchHUD) return;
 
        switch (Input.touchCount)
        {
            case 1:
                Move();
                break;
            case 2:
                Zoom();
                break;           
            case 3:
                Offset();
                break;
            default:
                break;
        }
    }

    private void Move()
    {
        // The orbit angles are not clamped here; UpgateCameraPosition clamps _orbitY before use.
        _orbitX += Input.GetTouch(0).deltaPosition.x * _orbitXSpeed * 0.02f;
        _orbitY -= Input.GetTouch(0).deltaPosition.y * _orbitYSpeed * 0.02f;
    }

    private void Zoom()
    {
        Touch touchOne = Input.GetTouch(0);
        Touch touchTwo = Input.GetTouch(1);

        Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
        Vector2 touchTwoPrevPos = touchTwo.position - touchTwo.deltaPosition;

        float prevTouchDeltaMag = (touchOnePrevPos - touchTwoPrevPos).magnitude;
        float touchDeltaMag = (touchOne.position - touchTwo.position).magnitude;

        // Pinching in gives a positive difference and moves the camera away: fingers 300 px apart
        // going to 200 px with _zoomSpeed 0.01 add 1 to _distance.
        float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
        _distance += deltaMagnitudeDiff * _zoomSpeed;
        _distance = Mathf.Clamp(_distance, _minDistance, _maxDistance);
    }

    private void Offset()
    {
        _cameraOffsetX += Input.GetTouch(0).deltaPosition.x * _offsetSpeed * 0.02f;
        _cameraOffsetX = Mathf.Clamp(_cameraOffsetX, _minOffsetX, _maxOffsetX);

        _cameraOffsetY -= Input.GetTouch(0).deltaPosition.y * _offsetSpeed * 0.02f;
        _cameraOffsetY = Mathf.Clamp(_cameraOffsetY, _minOffsetY, _maxOffsetY);
    }

    private void LateUpdate()
    {
        UpgateCameraPosition();
    }

    /// <summary>
    /// Virtual so a subclass can place the camera differently. With both angles 0, no offset and
    /// distance 5, the camera sits 5 units behind CentralPoint along -Z.
    /// </summary>
    protected virtual void UpgateCameraPosition()
    {
        _orbitY = Mathf.Clamp(_orbitY, _minOrbitY, _maxOrbitY);

        Quaternion rotation = Quaternion.Euler(_orbitY, _orbitX, 0);
        // The X offset is negated, so a positive _cameraOffsetX shifts the camera toward local -X.
        Vector3 position = rotation * new Vector3(-_cameraOffsetX, _cameraOffsetY, -_distance) + CentralPoint.position;

        _cameraTransform.rotation = rotation;
        _cameraTransform.position = position;
    }

    /// <summary>
    /// Back runs only as the popup's callback, not directly from the click.
    /// </summary>
    public void BackClick()
    {
        string info = ScriptLocalization.Get("DECALEDITOR_BACK");
        PopUpController.instance.ShowPopUp(ScriptLocalization.Get("CONFIRM").ToUpper(), info, null, Back);
    }

    public void SaveClick()
    {
        string info = ScriptLocalization.Get("DECALEDITOR_SAVE");
        PopUpController.instance.ShowPopUp(ScriptLocalization.Get("CONFIRM").ToUpper(), info, null, Save);
    }

    private void Back()
    {
        // Back calls ReturnTexture and Save calls the ink canvas Save; both then leave edit mode
        // and hide the panel.
        DecalController.instance.ReturnTexture();
        DisableEdit();
        PanelViewQueue.instance.Hide();
    }

    private void Save()
    {
        _inkCanvas.Save();
        DisableEdit();
        PanelViewQueue.instance.Hide();
    }

    /// <summary>
    /// When on, the brush's own texture colours are used, the preview fill is cleared, and the
    /// colour button is disabled.
    /// </summary>
    public void UseBrushColor(bool use)
    {
        brush.ColorBlending = use
            ? Brush.ColorBlendType.UseBrush
            : Brush.ColorBlendType.UseColor;

        Color texColor = brush.Color;
        texColor.a = 1;

        _brushMaterial.SetColor("_FillColor_Color_1", use ? Color.clear : texColor);
        _brushMaterial.SetFloat("_SpriteFade", use ? 1 : brush.Color.a);
        _colorButton.interactable = !use;
    }

    public void Erase(bool erse)
    {
        _erase = erse;
    }

    public void LoadBrush()
    {
        var permission = NativeGallery.GetImageFromGallery((path) =>
        {
            Debug.Log("Image path: " + path);
            if (path != null)
            {
                // Create Texture from selected image
                Texture2D texture = NativeGallery.LoadImageAtPath(path, 256, false, false, false);
                if (texture == null)
                {
                    PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR").ToUpper(), "Null image");
                    return;
                }

                // Only one loaded brush texture is kept; the previous one is destroyed before
                // replacement, and OnDestroy frees the last.
                if (_loadedBrush != null)
                    DestroyImmediate(_loadedBrush);

                // The pixels are copied out before the source texture is destroyed, and ToSquare
                // builds a new texture from them.
                var pixels = texture.GetPixels(0, 0, texture.width, texture.height);
                var res = new Vector2Int(texture.width, texture.height);
                DestroyImmediate(texture);

                _loadedBrush = ToSquare(pixels, res);
                // Passing true turns the brush-colour toggle on, which runs UseBrushColor(true)
                // through its listener if the toggle was off.
                SelectBrush(_loadedBrush, true);
            }
        }, "Select a PNG image", "image/png", 256);

        if (permission == NativeGallery.Permission.Denied)
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR").ToUpper(), "Permission denied");
        }
    }

    /// <summary>
    /// Pads the image to a square with a one-pixel transparent border. For 200x100 the texture is
    /// 202x202, and the image is placed at x = 1, y = (200-100)/2+1 = 51.
    /// </summary>
    private Texture2D ToSquare(Color[] rawPixels, Vector2Int res)
    {
        var value = res.x >= res.y ? res.x : res.y;
        var tex = new Texture2D(value + 2, value + 2);
        var pixels = new Color[tex.width *tex.height];

        // Fills the whole texture with default Color values, which are transparent black, before
        // the image is copied in.
        tex.SetPixels(pixels);
        var x = (value - res.x) / 2 + 1;
        var y = (value - res.y) / 2 + 1;
        tex.SetPixels(x, y, res.x, res.y, rawPixels);
        tex.Apply();

        return tex;
    }

    private void SelectBrush(Texture texture, bool switchBrushColor = false)
    {
        brush.BrushTexture = texture;
        _brushImage.texture = texture;
        if (switchBrushColor)
            _brushColorToggle.isOn = true;
    }

    /// <summary>
    /// Takes the texture behind the image's sprite and leaves the brush-colour toggle unchanged.
    /// </summary>
    public void SelectBrush(Image image)
    {
        SelectBrush(image.sprite.texture);
    }
}
