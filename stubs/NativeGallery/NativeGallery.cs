// Stand-in for the NativeGallery plugin: the gallery is the folder <persistentDataPath>/Gallery, one subfolder per album.
using System;
using System.IO;
using StbImageSharp;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission
    {
        Denied,
        Granted
    }

    public struct ImageProperties
    {
        public readonly int width;
        public readonly int height;

        public ImageProperties(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public delegate void MediaPickCallback(string path);
    public delegate void MediaSaveCallback(string error);

    // Stand-in only: the file the player picks in the gallery (set by the host or a test); null = cancelled.
    public static string PickedFile;
    private static bool _pickPending;

    private static string GalleryPath => Path.Combine(Application.persistentDataPath, "Gallery");

    /// <summary>
    /// This always returns Granted and ignores readPermissionOnly, unlike the plugin, which asks
    /// the operating system and can report Denied.
    /// </summary>
    public static Permission CheckPermission(bool readPermissionOnly) => Permission.Granted;

    public static Permission RequestPermission(bool readPermissionOnly) => Permission.Granted;

    public static Permission SaveImageToGallery(byte[] mediaBytes, string album, string filenameFormatted, MediaSaveCallback callback = null)
    {
        string error = null;
        try
        {
            var folder = Path.Combine(GalleryPath, album);
            Directory.CreateDirectory(folder);
            string path;
            var n = 0;
            do
            {
                n++;
                path = Path.Combine(folder, filenameFormatted.Replace("{0}", n.ToString()));
            } while (File.Exists(path));
            File.WriteAllBytes(path, mediaBytes);
        }
        catch (Exception e)
        {
            error = e.Message;
        }
        callback?.Invoke(error);
        return Permission.Granted;
    }

    public static Permission SaveImageToGallery(Texture2D image, string album, string filenameFormatted, MediaSaveCallback callback = null)
    {
        return SaveImageToGallery(image.EncodeToPNG(), album, filenameFormatted, callback);
    }

    // The picker answers on the next frame with PickedFile.
    public static Permission GetImageFromGallery(MediaPickCallback callback, string title, string mime, int maxSize)
    {
        _pickPending = true;
        Engine.Later(() =>
        {
            _pickPending = false;
            callback?.Invoke(PickedFile);
        });
        return Permission.Granted;
    }

    public static bool IsMediaPickerBusy() => _pickPending;

    public static ImageProperties GetImageProperties(string imagePath)
    {
        try
        {
            using (var stream = File.OpenRead(imagePath))
            {
                var info = ImageInfo.FromStream(stream);
                return info.HasValue ? new ImageProperties(info.Value.Width, info.Value.Height) : new ImageProperties(0, 0);
            }
        }
        catch (IOException)
        {
            return new ImageProperties(0, 0);
        }
    }

    public static byte[] LoadDataAtPath(string path) => File.ReadAllBytes(path);

    // An image larger than maxSize on a side is scaled down (nearest pixel) to fit, as the plugin does.
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize, bool markTextureNonReadable, bool generateMipmaps, bool linearColorSpace)
    {
        var texture = new Texture2D(2, 2);
        try
        {
            if (!texture.LoadImage(File.ReadAllBytes(imagePath)))
            {
                UnityEngine.Object.DestroyImmediate(texture);
                return null;
            }
        }
        catch (Exception)
        {
            UnityEngine.Object.DestroyImmediate(texture);
            return null;
        }
        int w = texture.width, h = texture.height;
        if (maxSize <= 0 || (w <= maxSize && h <= maxSize))
        {
            return texture;
        }
        var f = (float)maxSize / Math.Max(w, h);
        int nw = Math.Max(1, (int)(w * f)), nh = Math.Max(1, (int)(h * f));
        var src = texture.GetPixels();
        var dst = new Color[nw * nh];
        for (var y = 0; y < nh; y++)
        {
            for (var x = 0; x < nw; x++)
            {
                dst[y * nw + x] = src[Math.Min(h - 1, (int)(y / f)) * w + Math.Min(w - 1, (int)(x / f))];
            }
        }
        UnityEngine.Object.DestroyImmediate(texture);
        var scaled = new Texture2D(nw, nh);
        scaled.SetPixels(dst);
        scaled.Apply();
        return scaled;
    }
}
