/*
 * Draws square mask objects with its own camera into a screen-sized render texture and hands that
 * texture back. RenderTextureWithMasks starts a coroutine that destroys the previous squares,
 * waits a frame, places one square per rectangle under container, waits another frame and then
 * renders. Start copies the main camera's settings, puts this camera one depth step before it and
 * creates the texture. OnDestroy destroys the squares and releases the texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UIExtensions;

public class UIMaskRenderer : MonoBehaviour {
    public Camera renderCamera;
    public RectTransform container;
    public GameObject maskSquarePrefab;

    RenderTexture _renderTexture;
    /// <summary>
    /// Holds the squares from the last render, which are destroyed at the start of the next one.
    /// </summary>
    List<RectTransform> _masks = new List<RectTransform>();

    public RenderTexture GetRenderTexture() {
        return _renderTexture;
    }

    public void Start() {
        renderCamera.CopyFrom(Camera.main);

        // The lower depth makes this camera draw before the main camera, and only z of its local
        // position is kept.
        renderCamera.depth = Camera.main.depth - 1; 
        renderCamera.transform.localPosition = new Vector3(0, 0, renderCamera.transform.localPosition.z);

        CreateRenderTexture();
    }
    /// <summary>
    /// This starts a coroutine on this component, so the object must be active; UIMaskComponent
    /// activates it before calling.
    /// </summary>
    public void RenderTextureWithMasks(Rect[] rects, System.Action<Texture> onRenderComplete) {
        StartCoroutine(RenderTextureCoroutine(
            rects, 
            onRenderComplete
        ));
    }

    void CreateRenderTexture() {
        // The texture matches the screen size at creation and has a 24-bit depth buffer.
        _renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
        renderCamera.targetTexture = _renderTexture;
    }

    void ClearRenderTexture() {
        // The target is cleared before the texture is destroyed, so the camera never points at a
        // destroyed texture.
        renderCamera.targetTexture = null;
        DestroyImmediate(_renderTexture);
        _renderTexture = null;
    }

    IEnumerator RenderTextureCoroutine(Rect[] rects, System.Action<Texture> onRenderComplete) {
        ClearMasks();
        // One frame passes after clearing and another after adding, so the camera renders on the
        // second frame after the call.
        yield return null;

        AddSquareMaskOn(rects);
        yield return null;

        // The same texture object is returned on each render unless it had to be recreated, so
        // holders of it see later renders too.
        onRenderComplete(Render());
    }

    void ClearMasks() {
        for (int i = 0; i < _masks.Count; i++) {
            // Null entries are skipped, and detaching a square before DestroyImmediate removes it
            // from container at once.
            if (_masks[i] != null) {
                _masks[i].SetParent(null);
                DestroyImmediate(_masks[i].gameObject);
            }
        }

        if (_masks.Count > 0) {
            _masks.Clear();
        }
    }

    Texture Render() {
        // The texture is created again if it is missing, as it is after ClearRenderTexture.
        if (_renderTexture == null) { CreateRenderTexture(); }

        renderCamera.Render();

        return _renderTexture;
    }

    void AddSquareMaskOn(Rect[] rects) {
        for (int i = 0; i < rects.Length; i++) {
            AddSquareMaskOn(rects[i]);
        }
    }

    void AddSquareMaskOn(Rect rect) {
        // Each square is created at the origin and then parented to container at unit scale.
        GameObject squareGO = Instantiate(maskSquarePrefab, Vector3.zero, Quaternion.identity);
        
        if (squareGO != null) {
            RectTransform squareRect = squareGO.GetComponent<RectTransform>();
            squareRect.SetParent(container);
            squareRect.localScale = Vector3.one;

            // The rectangle's width and height size the square, and its x and y become the
            // square's anchored position inside container.
            squareRect.SetSize(new Vector2(rect.width, rect.height));
            squareRect.transform.localPosition = Vector3.zero;
            squareRect.anchoredPosition = new Vector3(rect.x, rect.y);
            _masks.Add(squareRect);
        }
    }

    public void OnDestroy() {
        ClearMasks();

        if (_renderTexture != null) {
            ClearRenderTexture();
        }
    }
}
