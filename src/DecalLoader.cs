/*
 * Keeps the shared list of car decals: built-in ones from CarInformation first, then user-made
 * ones restored from ObscuredPrefs. It keeps that list, the PNG files in the document folder and
 * the saved byte record in step. Each create, copy or update writes the file, sets the MD5 hash,
 * changes the list and calls Save, which stores only user-made entries. Initialize must run before
 * the rest; later calls return early while the list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DecalLoader
{
    /// <summary>
    /// Built-in decals come first, in CarInformation order, followed by saved and newly created
    /// ones; GetDecal relies on this order when hashes repeat.
    /// </summary>
    public static readonly List<Decal> Decals = new List<Decal>();
    public static Texture2D ClearDecal { get; private set; }

    public static void Initialize()
    {
        // Returning here on a second call keeps the existing entries and the current ClearDecal
        // texture.
        if (Decals.Count != 0)
        {
            return;
        }
        // A 2x2 fully transparent texture kept as ClearDecal.
        ClearDecal = GenerateClearTexture(true);

        Decals.Clear();

        // Default entries get no Path and Save skips them, so they are rebuilt here on each start
        // instead of being stored.
        foreach (DefaultDecal defaultDecal in CarInformation.Instance.DefaultDecals)
        {
            var decal = new Decal
            {
                Default = defaultDecal,
                Hash = defaultDecal.Hash,
            };
            Decals.Add(decal);
        }

        // Load appends after the defaults, which keeps built-ins at the front.
        Load();

        // Makes sure the folder that SaveTexture writes into exists.
        if (!Directory.Exists(Tools.GetDocumentPath() + Globals.CAR_DECAL_PATH))
        {
            Directory.CreateDirectory(Tools.GetDocumentPath() + Globals.CAR_DECAL_PATH);
        }
    }

    private static void Load()
    {
        // The record is the one Save writes: an entry count, then for each decal a 16-byte hash,
        // the file path, a flag with an optional prefab name, and a count followed by car names.
        var data = ObscuredPrefs.GetByteArray(Globals.CAR_DECAL_SAVE_KEY);

        // An empty array means nothing has been saved yet, so the list holds only the defaults.
        if (data.Length == 0)
        {
            return;
        }

        var stream = new MemoryStream(data);

        using (var reader = new BinaryReader(stream))
        {
            var length = reader.ReadInt32();

            for (var i = 0; i < length; i++)
            {
                var decal = new Decal();
                decal.Hash = reader.ReadBytes(16);
                decal.Path = reader.ReadString();

                // When the flag is false, Prefab stays null.
                var haveName = reader.ReadBoolean();

                if (haveName)
                {
                    decal.Prefab = reader.ReadString();
                }

                var carCount = reader.ReadInt32();

                for (int n = 0; n < carCount; n++)
                {
                    var carName = reader.ReadString();

                    decal.UsingCars.Add(carName);
                }
                Decals.Add(decal);
            }
        }
        stream.Close();
    }

    public static void Save()
    {
        // The whole record is rebuilt on every call and must mirror Load field for field, so a
        // change to one needs the same change to the other.
        var stream = new MemoryStream();

        using (var writer = new BinaryWriter(stream))
        {
            // The count is written first, so it must equal the number of entries the loop below
            // emits, which skips the same defaults.
            int count = Decals.Count(d => d.Default == null);

            writer.Write(count);

            foreach (var decal in Decals)
            {
                if (decal.Default != null)
                {
                    continue;
                }

                writer.Write(decal.Hash);
                writer.Write(decal.Path);
                // A prefab equal to string.Empty is written as absent and comes back from Load as
                // null.
                writer.Write(decal.Prefab != string.Empty);

                if (decal.Prefab != string.Empty)
                {
                    writer.Write(decal.Prefab);
                }

                writer.Write(decal.UsingCars.Count);

                foreach (string name in decal.UsingCars)
                {
                    writer.Write(name);
                }
            }
        }
        // MemoryStream.ToArray still returns the bytes after the writer has closed the stream.
        var data = stream.ToArray();

        stream.Close();
        ObscuredPrefs.SetByteArray(Globals.CAR_DECAL_SAVE_KEY, data);
    }

    /// <summary>
    /// Compares hash bytes and returns the first match or null; when hashes repeat, the earlier
    /// entry wins, and built-ins come first.
    /// </summary>
    public static Decal GetDecal(Byte[] hash) => Decals.FirstOrDefault(d => d.Hash.SequenceEqual(hash));

    /// <summary>
    /// Makes a blank, fully transparent decal of Globals.DecalSize.x square for the current garage
    /// car's prefab; returns null if the file cannot be written.
    /// </summary>
    public static Decal Create()
    {
        var decal = new Decal
        {
            Prefab = GarageController.CurrentCar.GarageObj.Prefab
        };

        var clearTexture  = GenerateClearTexture(false);
        var textureData   = clearTexture.EncodeToPNG();

        // The temporary texture is only needed for its PNG bytes.
        UnityEngine.Object.DestroyImmediate(clearTexture);

        if (!SaveTexture(decal, textureData))
        {
            return null;
        }

        // The decal joins the list and gets saved only after its file write succeeded.
        Decals.Add(decal);
        Save();

        return decal;
    }

    public static Decal Create(Texture2D texture2D)
    {
        var data = texture2D.EncodeToPNG();
        return Create(data);
    }

    public static Decal Create(byte[] textureData)
    {
        var decal = new Decal
        {
            Prefab = GarageController.CurrentCar.GarageObj.Prefab
        };

        if (!SaveTexture(decal, textureData))
        {
            return null;
        }

        Decals.Add(decal);
        Save();

        return decal;
    }

    /// <summary>
    /// Built-ins are re-encoded from Resources and then unloaded; custom decals are read straight
    /// from their file.
    /// </summary>
    public static byte[] GetData(Decal decal)
    {
        byte[] data;

        if (decal.Default != null)
        {
            var texture = (Texture2D)Resources.Load("Decals/" + decal.Default.Name);
            data = texture.EncodeToPNG();
            Resources.UnloadAsset(texture);
        }
        else
        {
            data = File.ReadAllBytes(decal.Path);
        }

        return data;
    }

    /// <summary>
    /// Copies the image of any decal, built-in or custom, into a new custom decal with its own file
    /// and hash, tied to the current car's prefab.
    /// </summary>
    public static Decal Copy(Decal decal)
    {
        var newDecal = new Decal
        {
            Prefab = GarageController.CurrentCar.GarageObj.Prefab
        };

        var data = GetData(decal);

        if (!SaveTexture(newDecal, data))
        {
            return null;
        }

        Decals.Add(newDecal);
        Save();

        return newDecal;
    }

    /// <summary>
    /// Built-in decals are left untouched; for custom ones the file is deleted if present, then the
    /// entry is dropped and the record saved.
    /// </summary>
    public static void Remove(Decal decal)
    {
        if (decal.Default != null)
        {
            return;
        }

        if (File.Exists(decal.Path))
        {
            File.Delete(decal.Path);
        }
        Decals.Remove(decal);
        Save();
    }

    private static bool SaveTexture(Decal decal, byte[] decalBytes)
    {
        // File numbering starts just past the list size. With 3 decals and Decal_4.png already on
        // disk, it tries 4 and then settles on Decal_5.png.
        var count = Decals.Count;

        do
        {
            count++;
            decal.Path = Tools.GetDocumentPath() + Globals.CAR_DECAL_PATH + "Decal_" + count + ".png";
        } while (File.Exists(decal.Path));
        try
        {
            File.WriteAllBytes(decal.Path, decalBytes);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
        // The hash is set only once the bytes are on disk; on failure the callers do not add the
        // decal.
        decal.Hash = ComputeHash(decalBytes);

        return true;
    }

    /// <summary>
    /// Built-ins come from Resources; every other case returns a newly made Texture2D. A missing
    /// file also removes the entry from the list and the saved record.
    /// </summary>
    public static Texture2D LoadDecal(Decal decal)
    {
        if (decal.Default != null)
        {
            return (Texture2D)Resources.Load("Decals/" + decal.Default.Name);
        }

        if (string.IsNullOrEmpty(decal.Path))
        {
            return GenerateClearTexture(false);
        }

        if (!File.Exists(decal.Path))
        {
            Decals.Remove(decal);
            Save();
            return GenerateClearTexture(false);
        }
        // The 2x2 size is only a starting size; LoadImage resizes the texture to the image.
        var texture = new Texture2D(2, 2);

        try
        {
            var fileData = File.ReadAllBytes(decal.Path);
            texture.LoadImage(fileData);

            return texture;
        }
        catch (Exception e)
        {
            // On a read or decode failure, the partly built texture is destroyed and a clear one
            // is returned instead.
            UnityEngine.Object.Destroy(texture);
            Debug.LogException(e);

            return GenerateClearTexture(false);
        }
    }

    /// <summary>
    /// Overwrites the decal's file in place and keeps its Path. A missing file drops the entry and
    /// returns false; a write failure returns false and leaves the hash unchanged.
    /// </summary>
    public static bool UpdateTexture(Decal decal, byte[] decalBytes)
    {
        if (!File.Exists(decal.Path))
        {
            Decals.Remove(decal);
            Save();
            return false;
        }
        try
        {
            File.WriteAllBytes(decal.Path, decalBytes);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
        decal.Hash = ComputeHash(decalBytes);
        Save();

        return true;
    }

    private static byte[] ComputeHash(byte[] decalBytes)
    {
        // MD5 yields the 16 bytes that Load reads back for each decal.
        using (var md = MD5.Create())
        {
            return md.ComputeHash(decalBytes);
        }
    }

    private static Texture2D GenerateClearTexture(bool small = false)
    {
        // The small texture is 2x2; otherwise the side comes from Globals.DecalSize.x.
        var size        = small ? 2 : Globals.DecalSize.x;
        var texture     = new Texture2D(size, size, TextureFormat.ARGB32, false);
        // A new Color array is filled with (0,0,0,0), so every pixel is transparent black.
        var pixels      = new Color[texture.width * texture.height];

        texture.SetPixels(pixels);
        texture.Apply();
        texture.name    = "Clear Decal" + (small ? " (Small)" : " (Large)");

        return texture;
    }
}
