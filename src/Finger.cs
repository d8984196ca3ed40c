/*
 * Animates a tutorial hand that either pulses in place with a "Tap!" label or slides to a target
 * and snaps back. One coroutine, started in Awake, polls two flags every frame. PlayTap and
 * PlayDrag each set one flag, clear the other, and record the current position as the return
 * point. Show and Hide toggle every child sprite renderer, and the animation only advances while
 * the first renderer is enabled, so at least one child renderer must exist.
 */
using System.Collections;
using UnityEngine;

public class Finger : MonoBehaviour
{
    private bool _playTap;
    private bool _playDrag;
    
    private Vector3 _initialPosition;
    private Vector3 _to;

    private SpriteRenderer[] _spriteRenderers;

    public GameObject rootCanvas;

    private void Awake()
    {
        _spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        // Until a play call, the hand is held where it was spawned.
        _initialPosition = transform.position;
        StartCoroutine(AnimationLoop());
    }

    public void PlayTap()
    {
        _playTap = true;
        _playDrag = false;
        _initialPosition = transform.position;
    }

    public void PlayDrag(Vector2 to)
    {
        _playDrag = true;
        _playTap = false;
        _to = to;
        _initialPosition = transform.position;
    }

    public void Show()
    {
        foreach (var sr in _spriteRenderers)
        {
            if (sr != null)
            {
                sr.enabled = true;
            }
        }
    }
    
    public void Hide()
    {
        foreach (var sr in _spriteRenderers)
        {
            if (sr != null)
            {
                sr.enabled = false;
            }
        }
    }
    
    IEnumerator AnimationLoop()
    {
        while (true)
        {
            // One tap pass runs two cycles of scaling to 1.2, waiting 0.4 s, spawning the label 3
            // units above, scaling to 0.8 and waiting 0.4 s, so it takes about 1.6 s. The flag is
            // rechecked after each wait, so a switch to drag stops the pass midway.
            if (_playTap && _spriteRenderers[0].enabled)
            {
                for (int i = 0; i < 2; i++)
                {
                    transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    yield return new WaitForSeconds(0.4f);
                    if (!_playTap)
                    {
                        break;
                    }
                    FloatingTextManager.CreateFloatingText("Tap!", gameObject.transform.position + new Vector3(0f, 3f, 0f), 80, parent: rootCanvas);
                    transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    yield return new WaitForSeconds(0.4f);
                    if (!_playTap)
                    {
                        break;
                    }
                }
            }

            // Resets scale, pauses 0.5 s, then tweens to _to over 0.5 s. The 0.8 s wait lets the
            // tween finish before the hand jumps back, and continue skips the one-frame yield at
            // the bottom of the loop.
            if (_playDrag && _spriteRenderers[0].enabled)
            {
                transform.localScale = new Vector3(1f, 1f, 1f);
                yield return new WaitForSeconds(0.5f);
                if (!_playDrag)
                {
                    continue;
                }
                LeanTween.move(gameObject, _to, .5f);
                yield return new WaitForSeconds(0.8f);
                transform.position = _initialPosition;
                if (!_playDrag)
                {
                    continue;
                }
            }
            else
            {
                // Whenever no drag is running (tap, idle or hidden), the hand is pinned to the
                // recorded start point.
                transform.position = _initialPosition;
            }
            yield return null;
        }
    }
}
