/*
 * Drives the decal editing panel. On enable it freezes the car, loads its decal, and builds
 * collider-bearing copies of some car meshes for clicks to hit; on disable it removes them and
 * restores physics. Its buttons forward to DecalCreator for picking, recoloring, clearing and
 * committing stickers, and BuyDecal charges coins unless the car has free decals. The buy button
 * stays off until DecalCreator raises PlaceDecal.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class DecalCreatorPanel : MonoBehaviour
{
    [SerializeField]
    private DecalCreator _decalCreator;
    
    [SerializeField]
    private Text _buyButtonText;
    
    [SerializeField]
    private CUIColorPicker _colorPicker;
    
    [SerializeField]
    private Button _buyButton;
    private GameObject decals;
    private Color _stickerPaintColor = Color.white;
    private Rigidbody _rigidbody;
    private int _decalCost;

    private void Awake()
    {
        // The picker only stores the color; SetColor later applies it to the sticker.
        _colorPicker.SetOnValueChangeCallback(delegate(Color newColor)
        {
            _stickerPaintColor = newColor;
        });
        
        // Added in Awake and removed in OnDestroy, so the handler stays registered while the panel
        // is disabled.
        DecalCreator.PlaceDecal += new Action(PlaceDecal);
        _decalCost = PriceController.CalculatePrice(Globals.DECAL_COST);
    }

    private void OnDestroy()
    {
        // A new delegate for the same method and instance compares equal, so this removes the one
        // added in Awake.
        DecalCreator.PlaceDecal -= new Action(PlaceDecal);
    }

    private void PlaceDecal()
    {
        _buyButton.interactable = true;
    }

    void Start()
    {
    }

    void OnEnable()
    {
        // Fills the "<price>" placeholder with nothing for cars with free decals, otherwise with
        // "$" plus the cost.
        _buyButtonText.text = _buyButtonText.text.Replace("<price>", GarageController.CurrentCar.FreeDecals ? string.Empty : "$" + _decalCost);
        _buyButton.interactable = false;
        GameObject car = GarageController.CurrentCar.gameObject;
        _colorPicker.Color = Color.white;
        _rigidbody = car.GetComponent<Rigidbody>();
        _rigidbody.isKinematic = true;
        DecalCreator.Load(GarageController.CurrentCar.GarageObj.ID);
        decals = new GameObject("DecalsCopy");
        MeshRenderer[] meshRenderers = car.GetComponentsInChildren<MeshRenderer>();
        foreach (var meshRenderer in meshRenderers)
        {
            if (meshRenderer.gameObject.layer == 8)
            {
                // Clones keep their world placement and tag under DecalsCopy, and the added
                // MeshCollider gives the raycast in DecalCreator.Update a surface to hit.
                GameObject decal = Instantiate(meshRenderer.gameObject, decals.transform, true);
                var meshCollider = decal.AddComponent<MeshCollider>();
            }
        }

        
    }

    void OnDisable()
    {
        Destroy(decals);
        _rigidbody.isKinematic = false;
    }
    
    public void BuyDecal()
    {
        // With free decals no coins are subtracted; otherwise a failed subtraction returns before
        // anything is committed.
        if (!GarageController.CurrentCar.FreeDecals && !CoinsController.SubtractCoins(_decalCost))
            return;
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Coins", _decalCost, "Parts", "decal_place");
        _buyButton.interactable = false;
        _decalCreator.EnabelDecal();
    }

    public void BackClick()
    {
        RefreshClick();
        // Drops the pending edit before hiding the panel.
        DecalController.instance.ReturnTexture();
        PanelViewQueue.instance.Hide();
    }

    public void RefreshClick()
    {
        DecalCreator.RefreshDecal();
        _buyButton.interactable = false;
    }
    public void DeleteAll()
    {
        DecalCreator.ClearDecal();
    }

    public void SetTexture(Image image)
    {
        _decalCreator.LoadLocalImage(image.sprite.texture);
    }
    
    public void SetColor()
    {
        _decalCreator.ChangeColorCurrent(_stickerPaintColor);
    }
}
