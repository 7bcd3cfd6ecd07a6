/*
 * Lets the player stamp a sticker image onto a car. Load reads a per-car decal from a raw byte
 * file, hands it to the car's DecalController, and gives a copy to an InkCanvasMaterial for clicks
 * to paint on. Each click on an object tagged "Decal" paints the current sticker there, snapshots
 * the canvas as a pending edit and raises PlaceDecal. EnabelDecal then copies that edit into the
 * decal and writes it back to disk. The sticker is kept as an untouched loaded source plus a
 * working copy that recoloring rebuilds from the source and rotation transforms in place. Load
 * must run before saving, clearing or committing, since it sets the texture and file path they
 * use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Es.InkPainter;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class DecalCreator : Singleton<DecalCreator>
{
    private static readonly Vector2 _textureSize = new Vector2(1024, 1024);

    [SerializeField]
    private Texture2D _testTexture2D;

    [SerializeField]
    private RawImage previewImage;

    public Brush brush;
    /// <summary>
    /// Committed decal for the current car, shared statically; Load replaces it and destroys the
    /// previous one.
    /// </summary>
    private static Texture2D _decalTexture;

    /// <summary>
    /// Sticker as loaded, never modified here, so recoloring always starts from the original
    /// pixels.
    /// </summary>
    private Texture2D _loadedSticker;

    /// <summary>
    /// Working sticker shown in the preview and used as the brush; it is destroyed whenever it is
    /// replaced.
    /// </summary>
    private Texture2D _currentSticker;


    private List<PaintZone> _paintZones = new List<PaintZone>();
    private static string currentTexturePath;
    public static Action PlaceDecal;

    [SerializeField]
    private InkCanvasMaterial _inkCanvas;
    /// <summary>
    /// Set by a placing click and cleared on the next mouse release, which Update consumes without
    /// painting.
    /// </summary>
    private bool placed = false;
    /// <summary>
    /// Pending edit: a PNG snapshot of the ink canvas after the last placement, kept until
    /// EnabelDecal or RefreshDecal.
    /// </summary>
    private static Texture2D editTexture2D;

    private void Awake()
    {
        // Zones are separated by "|" and each is parsed by PaintZone from its comma fields; empty
        // entries, such as one after a trailing separator, are skipped.
        _paintZones = Tools.LoadAsText("Text/PaintZones").Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Select(str => new PaintZone(str)).ToList();
        _currentSticker = RotateTexture(_testTexture2D, Rotate.None);
        _currentSticker.Apply();
        previewImage.texture = _currentSticker;
        _loadedSticker = _testTexture2D;
    }

    private Texture2D CreateClearTexture()
    {
        var tex = new Texture2D((int)_textureSize.x, (int)_textureSize.y, TextureFormat.ARGB32, false);
        tex.SetPixels(new Color[tex.width * tex.height]);
        tex.Apply();
        return tex;
    }

    public static void ClearDecal()
    {
        // A new Color array is all (0,0,0,0), so this makes every pixel fully transparent.
        Color[] pix = new Color[_decalTexture.width * _decalTexture.height];
        _decalTexture.SetPixels(pix);
        _decalTexture.Apply();
        // Saving at once makes the cleared decal persist without going through BuyDecal.
        Save();
        // The car shows the sticker canvas, so it gets a copy of the cleared decal too.
        instance._inkCanvas.SetTexture(Instantiate(_decalTexture));
    }

    public static void RefreshDecal()
    {
        if (editTexture2D != null)
            Destroy(editTexture2D);
    }

    public void EnabelDecal()
    {
        // Commits the last painted snapshot into the decal, then drops the snapshot and writes the
        // raw bytes to the car's file.
        Graphics.CopyTexture(editTexture2D, _decalTexture);
        _decalTexture.Apply();
        RefreshDecal();
        Save();
    }

    public void LoadLocalImage(Texture2D texture2D)
    {
        _loadedSticker = texture2D;
        if(_currentSticker != null)
            Destroy(_currentSticker);
        _currentSticker = RotateTexture(_loadedSticker, Rotate.None);
        previewImage.texture = _currentSticker;
    }

    private void Update()
    {
        if (placed && Input.GetMouseButtonUp(0))
        {
            placed = false;
            return;
        }

        if (!Input.GetMouseButtonDown(0))
            return;

        RaycastHit hit;
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            return;

        if (!hit.transform.CompareTag("Decal"))
            return;

        // Whatever rotation and color the working sticker has now is what gets painted.
        brush.BrushTexture = _currentSticker;
        _inkCanvas.Paint(brush, hit);
        (editTexture2D = new Texture2D(2, 2)).LoadImage(_inkCanvas.SaveRenderTextureToPNG());
        placed = true;

        // Listeners such as DecalCreatorPanel use this to enable buying once something has been
        // placed.
        if(PlaceDecal != null)
            PlaceDecal();
    }

    private Texture2D ChangeColor(Texture2D texture, Color newColor)
    {
        Texture2D result = new Texture2D(texture.width, texture.height);
        for (int x = 0; x < texture.width; x++)
        {
            for (int y = 0; y < texture.height; y++)
            {
                // A pixel (0.2, 0.5, 0.1, 0.6) recolored red becomes (1, 0, 0, 0.6): the new color
                // keeps the source alpha.
                if (texture.GetPixel(x, y).a > 0)
                {
                    newColor.a = texture.GetPixel(x, y).a;
                    result.SetPixel(x, y, newColor);
                }
                else
                    result.SetPixel(x, y, Color.clear);
            }
        }
        result.Apply();
        return result;
    }

    public void ChangeColorCurrent(Color newColor)
    {
        if(_currentSticker != null)
            Destroy(_currentSticker);
        _currentSticker = ChangeColor(_loadedSticker, newColor);
        previewImage.texture = _currentSticker;
    }
    
    private Texture2D RotateTexture(Texture2D texture, Rotate rotate)
    {
        // Rotating by 90 degrees swaps width and height, so a 4x2 source gives a 2x4 result.
        Texture2D result = rotate == Rotate.None
            ? new Texture2D(texture.width, texture.height)
            : new Texture2D(texture.height, texture.width);
        for (int x = 0; x < texture.width; x++)
        {
            for (int y = 0; y < texture.height; y++)
            {
                switch (rotate)
                {
                    case Rotate.Left:
                        // Counterclockwise, with Unity's origin at the lower left: in a 4x2
                        // source, (0,0) goes to (1,0) of the 2x4 result, and Right sends it to
                        // (0,3).
                        result.SetPixel(result.width - y - 1, x, texture.GetPixel(x, y));
                        break;
                    case Rotate.Right:
                        result.SetPixel(y, result.height - x - 1, texture.GetPixel(x, y));
                        break;
                    case Rotate.None:
                        result.SetPixel(x, y, texture.GetPixel(x, y));
                        break;
                }
            }
        }
        result.Apply();
        return result;
    }

    private void RotateCurrent(Rotate rotate)
    {
        // Rotated before the destroy because RotateTexture reads the sticker destroyed next;
        // repeated calls accumulate, so four lefts restore the original layout.
        var rotated = RotateTexture(_currentSticker, rotate);
        if(_currentSticker != null)
            Destroy(_currentSticker);
        _currentSticker = rotated;
        previewImage.texture = _currentSticker;
    }

    public void RotateLeft()
    {
        RotateCurrent(Rotate.Left);
    }

    public void RotateRight()
    {
        RotateCurrent(Rotate.Right);
    }

    
    public static void Load(string currentCarCarId)
    {
        var decal = new Texture2D(Globals.DecalSize.x, Globals.DecalSize.y, TextureFormat.ARGB32, false);
        currentTexturePath = Tools.GetDocumentPath() + "/" + currentCarCarId;
        // The file holds only raw pixel bytes with no header, so it reads back correctly only into
        // a texture of the same size and format; a missing file gives a transparent decal.
        if(File.Exists(currentTexturePath))
            decal.LoadRawTextureData(File.ReadAllBytes(currentTexturePath));
        else
            decal.SetPixels(new Color[decal.width*decal.height]);
        decal.Apply();
        if (_decalTexture != null)
            Destroy(_decalTexture);
        _decalTexture = decal;
        // The DecalController gets this texture itself; the ink canvas below gets its own copy to
        // paint on.
        GarageController.CurrentCar.GetComponent<DecalController>().SetTexture(decal);
        // The car shows the sticker canvas, a copy of the decal that taps paint on.
        instance._inkCanvas.SetTexture(Instantiate(decal));
    }

    public static void Save()
    {
        // Overwrites the file chosen by the last Load call.
        File.WriteAllBytes(currentTexturePath, _decalTexture.GetRawTextureData());
    }
}

/// <summary>
/// One rectangle parsed from a line like "Hood,0,512,0,256,None": a name, then x1, x2, y1, y2 (x2
/// comes before y1), then a Rotate member name.
/// </summary>
public class PaintZone
{
    public string name;
    public int x1;
    public int y1;
    public int x2;
    public int y2;
    public Rotate Rotate;

    public PaintZone(string zoneraw)
    {
        string[] split = zoneraw.Split(',');
        name = split[0];
        x1 = Convert.ToInt32(split[1]);
        x2 = Convert.ToInt32(split[2]);
        y1 = Convert.ToInt32(split[3]);
        y2 = Convert.ToInt32(split[4]);
        Rotate = (Rotate)Enum.Parse(typeof(Rotate),split[5]);
    }

    public bool InZone(int x, int y)
    {
        // Half-open bounds: with x1=0 and x2=512, x=511 is inside and x=512 is not.
        return x >= x1 && x < x2 && y >= y1 && y < y2;
    }
}
