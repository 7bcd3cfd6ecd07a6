/*
 * Drives the decal selection panel, where one button is built per entry (an empty choice, a create
 * choice, then every decal from DecalLoader) and the selected decal is previewed on the car
 * through DecalController. Import, copy and create add a decal through DecalLoader and then
 * rebuild the button list so it shows up; remove deletes one button in place. Only one button is
 * highlighted at a time, via ActiveButton. Buying charges a fixed cost worked out once in Awake,
 * then applies and saves the decal on the current car and refreshes every button.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Es.InkPainter;
using I2.Loc;
using UnityEngine;

public class DecalPanel : Singleton<DecalPanel>
{
    private readonly List<DecalButton> _decalButtonsList = new List<DecalButton>();
    [SerializeField] private BuyButton _buyButton = null;
    [SerializeField] private Transform _content = null;
    [SerializeField] private GameObject _decalButtonPrefab = null;
    [SerializeField] private InkCanvasMaterial _inkCanvas = null;
    private DecalButton _activeButton;
    private Texture2D _textureCache;
    private Decal _activeDecal;
    /// <summary>
    /// Price of a decal, taken from PriceController once in Awake and reused by every later
    /// purchase.
    /// </summary>
    private ObscuredInt _cost;

    private Panel _panel;
    /// <summary>
    /// Running number of custom decals, meaning those whose Default is null; it is reset on each
    /// rebuild.
    /// </summary>
    private int _customCount;

    private void Awake()
    {
        _panel = GetComponent<Panel>();
        _panel.OnHide += OnHide;

        // The buttons are built before _cost is set, so RecreateButtons must not depend on the
        // price.
        RecreateButtons();

        _cost = (ObscuredInt)PriceController.CalculatePrice(Globals.DECAL_COST);
    }

    private void OnHide()
    {
        ActiveButton(null);
    }

    private void OnEnable()
    {
        // With no decal in preview there is nothing to buy, so the buy button is hidden.
        if (_activeDecal != null)
        {
            _buyButton.UpdateButton(_activeDecal);
        }
        else
        {
            _buyButton.gameObject.SetActive(false);
        }
    }

    public Decal GetActiveDecal()
    {
        return _activeDecal;
    }

    private void RecreateButtons()
    {
        // Old button objects are destroyed before the list is cleared, so a rebuild leaves no
        // stray buttons under _content.
        _decalButtonsList.ForEach(dbutton => Destroy(dbutton.gameObject));
        _decalButtonsList.Clear();
        
        _customCount = 0;
        _activeButton = null;

        // A rebuild also resets the preview to the decal the car currently has.
        _activeDecal = DecalController.instance.CurrentDecal;

        // Buttons are created in a fixed order: empty, create, then each loaded decal in
        // DecalLoader order.
        CreateDecalButton(DecalButton.ButtonType.Empty);
        CreateDecalButton(DecalButton.ButtonType.Create);

        foreach (var decal in DecalLoader.Decals)
        {
            CreateDecalButton(DecalButton.ButtonType.Install, decal);
        }
    }

    private void CreateDecalButton(DecalButton.ButtonType type, Decal decal = null)
    {
         // The empty and create buttons pass no decal and don't advance the counter. With decals
         // [default, custom, custom], the two custom ones receive 1 and 2.
         if (decal != null && decal.Default == null)
        {
            _customCount++;
        }

        DecalButton decalButton = Instantiate(_decalButtonPrefab, _content).GetComponent<DecalButton>();
        decalButton.Initiaize(type, decal, _customCount);
        _decalButtonsList.Add(decalButton);
    }

    /// <summary>
    /// Toggles the highlight. Picking the highlighted button again clears it. Picking another
    /// button disables the old one and enables the new one. Passing null only clears the current
    /// highlight.
    /// </summary>
    public void ActiveButton(DecalButton decalButton)
    {
        if (_activeButton)
        {
            _activeButton.DisableButton();
        }

        if (_activeButton == decalButton)
        {
            _activeButton = null;
            return;
        }

        _activeButton = decalButton;

        if (decalButton != null)
        {
            _activeButton.EnableButton();
        }
    }

    public void Install(Decal decal)
    {
        _activeDecal = decal;

        ActiveButton(null);

        // A null decal shows DecalLoader.ClearDecal instead, which is how the empty choice and
        // removal of the previewed decal clear the car.
        if (decal == null)
        {
            DecalController.instance.SetTexture(DecalLoader.ClearDecal);
        }
        else
        {
            DecalController.instance.SetTexture(decal, false);
        }
        
        _buyButton.UpdateButton(decal);
    }

    public void Export(Decal decal)
    {
        ActiveButton(null);

        NativeGallery.SaveImageToGallery(DecalLoader.GetData(decal), "RCD Decals", "Decal_" + Tools.RandomNumbers(10) + "_{0}.png", error =>
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("EXPORT_COMPLETE"), string.IsNullOrEmpty(error) ? ScriptLocalization.Get("DECAL_EXPORT_COMPLETE") : error);
        });
    }

    public void Import()
    {
        if (NativeGallery.IsMediaPickerBusy())
        {
            return;
        }

        PickImage();
    }

    private void PickImage()
    {
        // The callback gets a null path when the user picks nothing, and then it does nothing.
        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery(path =>
        {
            if (path == null)
            {
                return;
            }

            NativeGallery.ImageProperties properties = NativeGallery.GetImageProperties(path);

            // The image must match Globals.DecalSize exactly on both axes; any other size is
            // rejected with a popup before the file is read.
            if (properties.width != Globals.DecalSize.x || properties.height != Globals.DecalSize.y)
            {
                PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR").ToUpper(), ScriptLocalization.Get("DECAL_IMPORT_ERROR"));
                return;
            }

            byte[] data = NativeGallery.LoadDataAtPath(path);

            CreateFromFile(data);
        }, "Select a PNG image", "image/png", Globals.DecalSize.x);

        // A denied permission is reported at once, because the callback is never reached in that
        // case.
        if (permission == NativeGallery.Permission.Denied)
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR").ToUpper(), ScriptLocalization.Get("PERMISSION_DENIED"));
        }
    }

    private void CreateFromFile(byte[] data)
    {
        Decal decal = DecalLoader.Create(data);

        if (decal == null)
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR").ToUpper(), ScriptLocalization.Get("DECAL_CREATE_ERROR"));
            return;
        }

        // The rebuild has to come before Install, because RecreateButtons resets _activeDecal to
        // the car's current decal and would override the new preview.
        RecreateButtons();
        Install(decal);
    }

    public void Edit(Decal decal)
    {
        ActiveButton(null);
        _inkCanvas.SetDecal(decal);
        PanelViewQueue.instance.Show("DecalEditor");
    }

    public void Copy(Decal decal)
    {
        Decal copy = DecalLoader.Copy(decal);

        if (copy == null)
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), ScriptLocalization.Get("DECAL_COPY_ERROR"));

            ActiveButton(null);

            return;
        }

        // The list is rebuilt so the new copy gets its own button before the editor opens on it.
        RecreateButtons();
        _inkCanvas.SetDecal(copy);
        PanelViewQueue.instance.Show("DecalEditor");
    }

    public void Create()
    {
        Decal decal = DecalLoader.Create();

        if (decal == null)
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR"), ScriptLocalization.Get("DECAL_CREATE_ERROR"));

            ActiveButton(null);

            return;
        }

        RecreateButtons();
        _inkCanvas.SetDecal(decal);
        PanelViewQueue.instance.Show("DecalEditor");
    }

    public void Remove(Decal decal)
    {
        // A decal that any car still uses cannot be removed.
        if (decal.UsingCars.Count > 0)
        {
            PopUpController.instance.ShowPopUp(ScriptLocalization.Get("ERROR").ToUpper(), ScriptLocalization.Get("DECAL_REMOVE_ERROR"));
            return;
        }
        
        // Only the highlighted button is removed, with no full rebuild, so this relies on the
        // decal's own button being the active one.
        Destroy(_activeButton.gameObject);
        _decalButtonsList.Remove(_activeButton);
        _activeButton = null;

        // If the removed decal is in preview, the car is cleared first, before the loader drops
        // it.
        if (_activeDecal == decal)
        {
            Install(null);
        }

        DecalLoader.Remove(decal);
    }

    public void BuyClick()
    {
        string message =  ScriptLocalization.Get("DECAL_BUY") + "\n<b>" + ScriptLocalization.Get("COST").Replace("<price>", "$" + _cost.ToString("N0")) + "</b>";
        PopUpController.instance.ShowPopUp(ScriptLocalization.Get("CONFIRM").ToUpper(), message, null, Buy);
    }

    private void Buy()
    {
        // If SubtractCoins returns false, nothing is applied or saved.
        if (!CoinsController.SubtractCoins(_cost))
        {
            return;
        }

        DecalController.instance.SetDecal(_activeDecal);
        _buyButton.UpdateButton(_activeDecal);
        GarageController.CurrentCar.Save(typeof(DecalController));
        GarageController.UpdateCarIcon();

        // Every button is refreshed, since the car's applied decal has changed.
        _decalButtonsList.ForEach(b => b.UpdateButton());
    }

    public void Back()
    {
        // Leaving discards the preview and lets DecalController restore the car's texture before
        // the panel is hidden.
        _activeDecal = null;
        ActiveButton(null);
        DecalController.instance.ReturnTexture();
        PanelViewQueue.instance.Hide();
    }
}
