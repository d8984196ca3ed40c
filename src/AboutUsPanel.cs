/*
 * Moves a text object up by a fixed step every frame and pops this menu off the menu stack when
 * the close button is clicked; each Present puts the text back at its start.
 */
using MenuSystem;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AboutUsPanel : Menu {
    
    public GameObject TextContainer;
    public GameObject SlidingText;
    public Button CloseButton;

    private float PosY;

    /// <summary>
    /// Resets the scroll.
    /// </summary>
    internal override void Present(Action onComplete) {
        PosY = 0;
        onComplete();
    }

    private void Start() {
        CloseButton.onClick.AddListener(OnClose);
    }

    private void OnClose() {
        _menuManager.Pop();
    }

    private void Update() {
        // The step is per frame, not per second, so the speed follows the frame rate: at 60 frames
        // per second the text rises 120 units a second.
        PosY += 2f;
        SlidingText.transform.localPosition = new Vector3(0,PosY,0);
    }
}
