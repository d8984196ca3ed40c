using System.Collections;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace InputSystem
{
	/// <summary>
	/// <para> An input controller class that's handling input events. </para>
	/// <para> Make the isEnabled false if you want to make a modal. </para>
	/// </summary>
	public class InputManager : MonoBehaviour
	{

		public bool isEnabled = true;
		public Camera camera;
		public float raycastDistance;

		// detect tracking a finger or not
		private bool _isTrackingFinger;

		private void Update()
		{
			if (isEnabled)
			{
				// Touches on iOS and Android; the mouse in the editor and on other platforms.
				DetectTouches();
#if UNITY_EDITOR || !(UNITY_IOS || UNITY_ANDROID)
				DetectMouse();
#endif
			}
		}

		private void DetectMouse()
		{
			if (Input.GetMouseButtonDown(0))
			{
				var ray = camera.ScreenPointToRay(Input.mousePosition);
				var raycast = Physics2D.Raycast(ray.origin, ray.direction, raycastDistance);
				if (raycast.collider != null)
				{
					var selectable = raycast.collider.GetComponent<Selectable>();
					if (selectable == null)	// If current raycast collider is not selectable(nullable), break the process.
					{
						return;
					}

					if(!selectable.isEnabled){	// if the selectable object is disabled, break the process.
						return;
					}

					if(selectable.isSelected){	// if the selectable object is alredy selected, break the process.
						return;
					}

					StartCoroutine(MouseSelectionLoop(selectable));
				}
	
			}
		}

		/// <summary>
		/// Under the Conditional attributes, calls are compiled out on platforms other than iOS and
		/// Android.
		/// </summary>
		[Conditional("UNITY_IOS"), Conditional("UNITY_ANDROID")]
		private void DetectTouches()
		{
			// Only one finger is tracked at a time; new touches are ignored until the current loop
			// ends.
			if (Input.touchCount > 0 && !_isTrackingFinger)
			{
				var beginTouches = Input.touches.Where(t => t.phase == TouchPhase.Began);
				if (beginTouches.Count() == 0)  // if there's no began touch phased touch on touches, break the process.
				{
					return;
				}

				foreach (var touch in beginTouches)
				{
					var ray = camera.ScreenPointToRay(touch.position);
					var raycast = Physics2D.Raycast(ray.origin, ray.direction, raycastDistance);

					if (raycast.collider != null)
					{
						var selectable = raycast.collider.GetComponent<Selectable>();
						if (selectable == null)	// If current raycast collider is not selectable(nullable), break the process.
						{
							// A non-selectable hit returns instead of continuing, so the remaining
							// began touches in this frame are skipped.
							return;
						}

						if(!selectable.isEnabled){	// if the selectable object is disabled, break the process.
							return;
						}

						if(selectable.isSelected){	// if the selectable object is alredy selected, break the process.
							return;
						}

						StartCoroutine(TouchSelectionLoop(selectable, touch.fingerId));
					}

				}
			}
		}

		private IEnumerator MouseSelectionLoop(Selectable selectable)
		{
			selectable.Select(0);
			var previousMousePosition = Input.mousePosition;

			// Each frame's delta is taken from the previous frame's position.
			while (!Input.GetMouseButtonUp(0))
			{
				Vector3 deltaPosition = Input.mousePosition - previousMousePosition;
				Vector3 worldPosition = camera.ScreenToWorldPoint(Input.mousePosition);
				previousMousePosition = Input.mousePosition;

				selectable.Drag(worldPosition, deltaPosition);

				yield return null;
			}

			selectable.Deselect();
		}

		private IEnumerator TouchSelectionLoop (Selectable selectable, int fingerID)
		{
			_isTrackingFinger = true;
			selectable.Select(fingerID);

			while(true){
				if (Input.touches.Length == 0)
				{
					break;
				}

				if(!isEnabled){
					break;
				}

				var matchedTouches = Input.touches.Where(t => t.fingerId == fingerID);

				if (matchedTouches.Count() == 0)
				{
					break;
				}

				var touch = matchedTouches.First();
				if (touch.phase == TouchPhase.Moved)
				{
					Vector2 worldPosition = camera.ScreenToWorldPoint(touch.position);
					selectable.Drag(worldPosition, touch.deltaPosition);
				}

				// The phase is checked after the yield, so an Ended touch still gets its final
				// frame before the deselect.
				yield return null;

				if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled){
					break;
				}
			}

			// Every exit path reaches here, so the selectable is always released and tracking is
			// reset.
			selectable.Deselect();
			_isTrackingFinger = false;
		}
	}
}
