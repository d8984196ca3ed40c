/*
 * Scene-wide loading indicator, hidden on Awake, that static Show and Hide toggle on the last
 * instance to wake, tracking isVisible.
 */
using UnityEngine;

public class LoadingCircle : MonoBehaviour
{
	private static LoadingCircle _instance;

	public static bool isVisible
	{
		get;
		private set;
	}

	void Awake()
	{
		_instance = this;
		gameObject.SetActive(false);
	}

	public static void Show()
	{
		_instance.gameObject.SetActive(true);
		isVisible = true;
	}

	public static void Hide()
	{
		_instance.gameObject.SetActive(false);
		isVisible = false;
	}
}
