/*
 * Plays the Trash animator state and exposes a pieceTarget transform.
 */
using UnityEngine;

public class TrashCan : MonoBehaviour {

	public Transform pieceTarget;
    
    public void Play()
    {
        GetComponent<Animator>().Play("Trash");   
    }
}
