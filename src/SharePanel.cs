using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Share area of the game-over menu: screenshots the finished round under an overlay and hands each
/// screenshot to the ShareContent child with the same ID.
/// </summary>
public class SharePanel : MonoBehaviour
{
	public Camera screenshotCamera;
	public Image previewImage;

	private ShareContent[] _shareContents = new ShareContent[0];

	public IEnumerable<ShareContent> shareContents
	{
		get { return _shareContents; }
	}

	public void OnMenuDidAppear()
	{
		_shareContents = GetComponentsInChildren<ShareContent>(true);
	}

	/// <summary>
	/// The overlay prefab is placed at offset for the shot; its first two Text children show score
	/// and merge count. The grid is shown only for the shot when includeGrid is set.
	/// </summary>
	public void TakeScreenshot(GameObject prefab, GameObject grid, int score, int merge, Vector3 offset, string id,
		bool clearPrevious, bool includeGrid, bool showInPreview)
	{
		if (clearPrevious)
		{
			foreach (ShareContent content in _shareContents)
			{
				content.texture = null;
			}
		}

		GameObject overlay = Instantiate(prefab, offset, Quaternion.identity);
		Text[] texts = overlay.GetComponentsInChildren<Text>();
		if (texts.Length > 0) texts[0].text = score.ToString();
		if (texts.Length > 1) texts[1].text = merge.ToString();
		bool wasGridActive = grid.activeSelf;
		grid.SetActive(includeGrid);

		Texture2D texture = Capture();

		grid.SetActive(wasGridActive);
		Destroy(overlay);

		foreach (ShareContent content in _shareContents)
		{
			if (content.ID == id)
			{
				content.texture = texture;
			}
		}
		if (showInPreview)
		{
			previewImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
	}

	Texture2D Capture()
	{
		RenderTexture renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
		screenshotCamera.targetTexture = renderTexture;
		screenshotCamera.Render();
		screenshotCamera.targetTexture = null;

		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = renderTexture;
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		RenderTexture.active = previous;
		RenderTexture.ReleaseTemporary(renderTexture);
		return texture;
	}
}
