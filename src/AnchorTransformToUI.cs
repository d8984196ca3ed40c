/*
 * Keeps this object at a UI element's position and scales it uniformly by that element's rect
 * width times scaleFactor. This happens on Start and whenever a new anchor is set.
 */
using UnityEngine;

public class AnchorTransformToUI : MonoBehaviour
{
	GameObject UIAnchor;
	[SerializeField][Range(0f, 0.05f)]
	float scaleFactor = 0.002f;

	public void SetAnchorUI(GameObject UIAnchor)
	{
		this.UIAnchor = UIAnchor;
		RepositionBasedOnUI ();
	}

	void Start()
	{
		RepositionBasedOnUI ();
	}

	void RepositionBasedOnUI()
	{
		if (UIAnchor != null)
		{
			transform.position = UIAnchor.transform.position;
			ScaleBasedOnUI ();
		}
	}

	void ScaleBasedOnUI()
	{
		var comp = UIAnchor.GetComponent<RectTransform> ();
		if (comp != null)
		{
			var rect = comp.rect;
			var width = rect.width;
			// Example: a width of 500 with the default factor 0.002 gives a scale of 1.
			transform.localScale = Vector3.one * ( width * scaleFactor );
		}
	}
}
