/*
 * Instead of activating directly, fires an event assigned in the inspector at the end of the
 * current frame, through a coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class StarterPackModelInGame : StarterPackModel {
 [SerializeField] UnityEvent ActivateEvent;

 public override void ActivateModelPack () {
  StartCoroutine (WaitOneFrame());
 }
 IEnumerator WaitOneFrame () {
  yield return new WaitForEndOfFrame ();
  ActivateEvent.Invoke ();
 }
}
