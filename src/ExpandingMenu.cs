/*
 * Base for menus that grow out of another rectangle when presented and shrink back before popping
 * themselves. Subclasses supply the open size, the closed size and the animation. Awake stores the
 * open size once, but Present reads the closed size again each time, after the panel has been
 * resized to initiatingRect. Content stays hidden while either animation runs, and input through
 * the current EventSystem is off while the menu opens.
 */
using MenuSystem;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class ExpandingMenu : Menu {
    public RectTransform content;
    public RectTransform initiatingRect;

    protected RectTransform _rectTransform;
    protected Vector2 _closedSize;
    protected Vector2 _extendedSize;
    /// <summary>
    /// Length in seconds of both the opening and the closing animation.
    /// </summary>
    protected float _duration = .1f;

    protected abstract void Animate(Vector2 initialSize, Vector2 finalSize, float duration, System.Action onComplete);
    protected abstract Vector2 GetExtendedSize();
    protected abstract Vector2 GetClosedSize();

    protected virtual void Awake() {
        _rectTransform = GetComponent<RectTransform>();
        _extendedSize = GetExtendedSize();
    }
    /// <summary>
    /// Content is hidden before the panel shrinks from the open size to the closed size, and the
    /// menu is popped only after the animation finishes.
    /// </summary>
    protected void Close() {
        content.gameObject.SetActive(false);
        var current = _extendedSize;
        var final = _closedSize;
        Animate(current, final, _duration,
            () => {
                content.gameObject.SetActive(false);
                _menuManager.Pop();
            }
        );
    }

    internal override void Present(Action onComplete) {
        // The panel takes initiatingRect's size before GetClosedSize runs, so the closed size is
        // read after this resize.
        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, initiatingRect.sizeDelta.x);
        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, initiatingRect.sizeDelta.y);

        _closedSize = GetClosedSize();
		content.gameObject.SetActive(false);

		var current = _closedSize;
        var final = _extendedSize;
        var eventSystem = EventSystem.current;
        // The captured reference is the one enabled again in the callback, just before onComplete
        // runs, so the same EventSystem is restored even if EventSystem.current changes meanwhile.
        eventSystem.enabled = false;
        Animate(current, final, _duration, 
            () => {
			    content.gameObject.SetActive(true);
                eventSystem.enabled = true;
                onComplete();
            }
        );
    }
}
