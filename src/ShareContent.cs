using System;
using UnityEngine;

/// <summary>
/// One share button of the SharePanel. Holds the screenshot taken for its ID; pressing it (the
/// Button's onClick calls OnShare) raises OnShareImage with that screenshot.
/// </summary>
public class ShareContent : MonoBehaviour
{
	public string ID;
	public Texture2D texture;

	public event Action<ShareContent, Texture2D> OnShareImage;

	public void OnShare()
	{
		if (OnShareImage != null && texture != null)
		{
			OnShareImage(this, texture);
		}
	}
}
