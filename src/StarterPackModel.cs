/*
 * Shows the starter pack button and its countdown. SetPackTimeLeft computes the text and the
 * target fill, and Update eases the fill image toward that target each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarterPackModel : MonoBehaviour {
 [SerializeField] GameObject PackButtonContent;           
 [SerializeField] Image TimeRemaining;
 [SerializeField] Text TimeText;
 float value;

 public virtual void ActivateModelPack () {
  PackButtonContent.SetActive(true);
 }

 public void SetPackTimeLeft (System.DateTime firstDateTime, System.DateTime expiringDateTime) {
  int days = expiringDateTime.Subtract(System.DateTime.Now).Days;
  int hours = expiringDateTime.Subtract(System.DateTime.Now).Hours;
  TimeText.text = string.Format("{0}d {1}h", days, hours);

  // Counts whole hours only: a 48-hour window with 12 hours left shows "0d 12h" and a target fill
  // of 0.25.
  float total = expiringDateTime.Subtract(firstDateTime).Hours + expiringDateTime.Subtract(firstDateTime).Days * 24;
  float hoursRemaining = hours + days * 24;

  value = hoursRemaining / total;
 }

 void Update () {
  if (TimeRemaining) {
   TimeRemaining.fillAmount = Mathf.Lerp(TimeRemaining.fillAmount, value, Time.deltaTime * 2);
  }
 }
}
