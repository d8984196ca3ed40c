using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Page dots under a PagedScrollRect; the dot of the current page shows the on sprite.
/// </summary>
public class IndicatorPanel : MonoBehaviour
{
	public ToggleSprites indicatorSprites;
	public Image[] indicators;

	public void SetIndicatorActive(int pageIndex)
	{
		for (int i = 0; i < indicators.Length; i++)
		{
			indicators[i].sprite = (i == pageIndex) ? indicatorSprites.onSprite : indicatorSprites.offSprite;
		}
	}
}
