/*
 * At Awake, adds a ButtonAudio to each Button under the listed canvases, inactive ones included,
 * unless one is already attached.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services;
public class AudioManager : MonoBehaviour 
{
	public Canvas[] canvases;

	void Awake()
	{
		foreach (var canvas in canvases) 
		{
			var buttons = canvas.GetComponentsInChildren<Button>(true);
			foreach (var button in buttons) 
			{
				if (button.GetComponent<ButtonAudio> () == null) 
				{
					button.gameObject.AddComponent<ButtonAudio>();
				}
			}
		}
	}
}
