using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Horizontal scroll view that snaps to one of five pages after a drag; each page is 0.25 apart in
/// normalized position.
/// </summary>
public class PagedScrollRect : ScrollRect
{
	private float _pageWidth;

	#region Properties

	public float pageWidth { get { return _pageWidth; } set { _pageWidth = value; } }

	#endregion

	public IndicatorPanel indicatorPanel;
	
	private RectTransform _rectTransform;
	private RectTransform _contentRectTransform;

	#region Drag

	private float _startingNormalizedPosition;
	private bool _isDragging;
	private int _pageIndex;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
		_contentRectTransform = content.GetComponent<RectTransform>();
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		_isDragging = true;

		_startingNormalizedPosition = horizontalNormalizedPosition;
	}
	
	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		_isDragging = false;

		// determine the index of the page we are currently on
		float currentContentWorldPosition = Mathf.Abs(_contentRectTransform.anchoredPosition.x);
		// The page under the left edge; with pageWidth 400 and content at x = -900, this gives
		// page 2.
		int currentPageIndex = Mathf.FloorToInt(currentContentWorldPosition / pageWidth);

		// snap to an adjacent page
		// the velocity from iOS flipping is too hard to emulate with the dumb Unity ScrollRect. We have to implicitly calculate
		// what the pageIndex should be if the user has flicked the scroll view
		float horizontalNormalizedDiff = horizontalNormalizedPosition - _startingNormalizedPosition;
		
		// the distance the user drag must be before we determine that they want to flip a page
		float acceptableDragThreshold = 0.05f;
		// the drag velocity of the flip animation
		float snapVelocity = 9000;
		
		// if the horizontalNormalizedDiff is less than zero, they're scrolling to the left. Otherwise to the right
		if (Mathf.Abs(horizontalNormalizedDiff) < acceptableDragThreshold || horizontalNormalizedDiff < 0) 
		{
			// Below the threshold the view stays on the nearest page, the one the drag started on.
			_pageIndex = Mathf.Abs(horizontalNormalizedDiff) < acceptableDragThreshold ? Mathf.RoundToInt(currentContentWorldPosition / pageWidth) : currentPageIndex;
		} 
		else 
		{
			// go to the next page only if there are more pages to go to
			if(currentPageIndex + 1 < 5)
			{
				_pageIndex = currentPageIndex + 1;
			}
			else
			{
				_pageIndex = currentPageIndex;
			}
		}
		
		// the normalized page position we will have after snapping
		float newEndPosNormalized = 0.25f * _pageIndex;
		
		float endDiff = newEndPosNormalized - horizontalNormalizedPosition;
		// The snap speed scales with the remaining distance in pages; 0.5 pages left gives 4500.
		// The sign is flipped because content moves opposite to the normalized position.
		velocity = new Vector2(snapVelocity * (endDiff / 0.25f) * -1, 0); // -1 to invert the direction of the animation
		StartCoroutine(SnapToPosition(newEndPosNormalized));
	}
	
	private IEnumerator SnapToPosition(float endNormalizedPosition)
	{
		float initialNormalizedPosition = horizontalNormalizedPosition;
		// The direction is fixed here so that passing the target ends the snap, even when the
		// target was never within 0.001.
		bool isScrollingLeft = (endNormalizedPosition - initialNormalizedPosition > 0) ? false : true;
		
		// A new drag stops the snap loop at once.
		while(!_isDragging)
		{
			float diff = Mathf.Abs(horizontalNormalizedPosition - endNormalizedPosition);
			if(diff < 0.001f || (isScrollingLeft && horizontalNormalizedPosition < endNormalizedPosition) || !isScrollingLeft && horizontalNormalizedPosition > endNormalizedPosition)
			{
				velocity = Vector2.zero;
				horizontalNormalizedPosition = endNormalizedPosition;
				indicatorPanel.SetIndicatorActive(_pageIndex);
				break;
			}
			else
			{
				// Once inertia has slowed below 4 units per second, the view jumps to the target
				// instead of creeping towards it.
				if(velocity.x > 0 && velocity.x < 4 || velocity.x < 0 && velocity.x > -4)
				
				{
					velocity = Vector2.zero;
					horizontalNormalizedPosition = endNormalizedPosition;
					indicatorPanel.SetIndicatorActive(_pageIndex);
					break;
				}
			}

			yield return null;
		}
	}
	#endregion
}
