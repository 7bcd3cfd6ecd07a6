/*
 * Captures a 1920x1080 image from this object's camera when Q is pressed and saves it to the
 * device gallery through NativeGallery.
 */
using UnityEngine;

public class ScreenshotGameCamera : MonoBehaviour
{
	private Camera _camera;

	private void Awake()
	{
		_camera = gameObject.GetComponent<Camera>();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Q))
		{
			CreateAndSave(_camera, new Vector2Int(1920, 1080));
		}
	}

	private static void CreateAndSave(Camera camera, Vector2Int resolution)
	{
		// Renders offscreen with 8x antialiasing and copies the active render texture into a
		// Texture2D with ReadPixels. It then restores the camera and the active target before
		// saving and destroying both textures.
		RenderTexture renderTexture = new RenderTexture(resolution.x, resolution.y, 32);
		renderTexture.antiAliasing = 8;
		camera.targetTexture = renderTexture;
		camera.Render();
		RenderTexture.active = renderTexture;
		Texture2D screenshot = new Texture2D(resolution.x, resolution.y, TextureFormat.ARGB32, mipChain: false);
		screenshot.ReadPixels(new Rect(0f, 0f, resolution.x, resolution.y), 0, 0);
		screenshot.Apply();
		camera.targetTexture = null;
		RenderTexture.active = null;
		NativeGallery.SaveImageToGallery(screenshot, "RCD_Tech", "RCD_ScreenShot_{0}.png");
		UnityEngine.Object.Destroy(renderTexture);
		UnityEngine.Object.Destroy(screenshot);
		UnityEngine.Debug.Log("Screnshot complete");
	}
}
