/*
 * Dims the screen with a filled Image whose material takes a mask texture, so chosen rectangles
 * can be cut out of the dimming. Initialize hides the object, creates the off-screen
 * UIMaskRenderer once and gives the image a screen-sized sprite at zero alpha. MaskRects has the
 * renderer draw the rectangles into a texture, sets that texture on the material and calls back
 * one frame later; AnimateIn and AnimateOut fade the alpha over 0.2 seconds. Clear destroys the
 * renderer, so Initialize must run again before the next MaskRects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Framework.SceneAttach;
using UIExtensions;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIMaskComponent : MonoBehaviour {
    public GameObject maskRendererPrefab;
    public Color FillColor = Color.black;

    Image _image;
    UIMaskRenderer _maskRenderer;
    Sprite _screenSprite;

	public void Initialize() {
        gameObject.SetActive(false);

        // Repeated Initialize calls keep the existing renderer.
        if (_maskRenderer == null) {
            CreateMaskRenderer();            
        }

        _image = GetComponent<Image>();
        _image.SetAlpha(0);
        CreateScreenFillImage();
    }

    public void Clear() {
        gameObject.SetActive(false);

        if (_maskRenderer != null) {
            DestroyImmediate(_maskRenderer.gameObject);
            _maskRenderer = null;
        }
    }

    public void AnimateIn(Action onComplete = null) {
        gameObject.SetActive(true);

        // Cancelling first stops a fade that is still running, so two fades never change the alpha
        // at the same time.
        LeanTween.cancel(gameObject);
        LeanTween.alpha(GetComponent<RectTransform>(), 1, .2f)
            .setEase(LeanTweenType.easeOutSine)
            .setOnComplete(onComplete);
    }

    /// <summary>
    /// The object stays active at zero alpha; only Clear and MaskRects deactivate it.
    /// </summary>
    public void AnimateOut(Action onComplete = null) {
        LeanTween.cancel(gameObject);
        LeanTween.alpha(GetComponent<RectTransform>(), 0, .2f)
            .setEase(LeanTweenType.easeOutSine)
            .setOnComplete(onComplete);
    }

    void CreateMaskRenderer() {
        var rendererGO = GameObject.Instantiate(maskRendererPrefab);
        // The renderer is placed at (2000, 2000) and left inactive until MaskRects turns it on.
        rendererGO.transform.position = new Vector3(2000,2000,0);
        _maskRenderer = rendererGO.GetComponent<UIMaskRenderer>();
        rendererGO.SetActive(false);
    }

    void CreateScreenFillImage() {
        // The texture is sized to the screen at creation; later size changes are not followed.
        // The previous Initialize's texture and sprite are released first.
        if (_screenSprite != null) { Destroy(_screenSprite.texture); Destroy(_screenSprite); }
        Sprite screenSprite = Sprite.Create(new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false), new Rect(0,0,Screen.width,Screen.height), Vector2.one);
        _image.sprite = _screenSprite = screenSprite;
        // The fill colour is written into the material's _Color property.
        _image.material.SetColor("_Color", FillColor);
        _image.SetMaterialDirty();
    }

    public void MaskRects(Rect[] rects, Action OnReady = null) {
        // The image stays hidden until AnimateIn activates it again.
        gameObject.SetActive(false);
        _maskRenderer.gameObject.SetActive(true);
        _maskRenderer.RenderTextureWithMasks(rects, (Texture texture) => {
            OnRenderComplete(texture, OnReady);
        });
    }

    void OnRenderComplete(Texture texture, Action onReady) {
        // Marking the material dirty makes the Image pick up the new mask texture.
        _image.material.SetTexture("_MaskTex", texture);
        _image.material.SetColor("_Color", FillColor);
        _image.SetMaterialDirty();

        // The coroutine runs through SceneAttachment because MaskRects deactivated this object,
        // and an inactive object cannot start coroutines.
        SceneAttachment.AttachCoroutine(OnMaterialSetCoroutine(onReady));
    }

    /// <summary>
    /// Waits one frame so the material change takes effect before onReady runs.
    /// </summary>
    IEnumerator OnMaterialSetCoroutine(Action onReady) {
        yield return null;
        if (onReady != null) {
            onReady();
        }
    }
}
