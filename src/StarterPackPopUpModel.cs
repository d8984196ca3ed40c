/*
 * Fills the starter pack popup with the discounted price and a derived undiscounted price, then
 * pops in two bag images. When the second bag's tween finishes, it calls back into the controller
 * to pause the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarterPackPopUpModel : MonoBehaviour {
 private const float convertDiscountToUnDiscount = 1.74f;
 [SerializeField] Text TitleText;
 [SerializeField] Text PermamentText;
 [SerializeField] Text[] CoinText;
 [SerializeField] Text BuynowText;
 [SerializeField] Text UnDiscountedText;
 [SerializeField] Text DisountedText;
 [SerializeField] RectTransform BagRectCoins;
 [SerializeField] RectTransform BagRectDouble;

 public void PopulateDiscountedPopUp (StarterLocalizedTexts starterData, StarterPackPopUpController controller) {
  DisountedText.text =string.Format ("{0}{1}", starterData.Discounted, starterData.Currency);
  // The undiscounted figure is the parsed price times a fixed factor, rounded to two decimals:
  // "4.99" gives 8.6826, which is shown as 8.68.
  DividedPirceAndCurrency converted = GetUndiscountedValue (starterData.Discounted);
  UnDiscountedText.text = string.Format ("{0}{1}{2}", converted.price, converted.currencyText, starterData.Currency);
  // Both bags start invisible and grow to full size after delays of 0.3 s and 0.5 s, so the pause
  // comes about 1.3 s after population.
  BagRectCoins.localScale = BagRectDouble.localScale = Vector3.zero;
  LeanTween.scale (BagRectCoins.gameObject, Vector3.one, 0.8f).setDelay(0.3f).setEase(LeanTweenType.easeOutElastic);
  LeanTween.scale (BagRectDouble.gameObject, Vector3.one, 0.8f).setDelay(0.5f).setEase(LeanTweenType.easeOutElastic).setOnComplete(controller.PauseGameFromStarterPack);
 }

 public void CancelAnimations () {
  LeanTween.cancel (BagRectCoins.gameObject);
  LeanTween.cancel (BagRectDouble.gameObject);
 }

 /// <summary>
 /// Splits the text character by character: digits build the number, '.' and ',' both become '.',
 /// and every other character is appended to the returned currency text. "€4,99" yields 4.99 and
 /// "€". The number is parsed with the invariant culture.
 /// </summary>
 DividedPirceAndCurrency ExtractFloat (string value) {
  char[] vals = value.ToCharArray ();
  string floatPart = string.Empty;
  string currency = string.Empty;
  for (int i = 0; i < value.Length; i++) {
   int parsed = -1;
   if (int.TryParse (vals [i].ToString (), out parsed)) {
    floatPart = floatPart + parsed.ToString ();
   } else if (vals [i].Equals ('.') || vals [i].Equals (',')) {
    floatPart = floatPart + ".";
   } else {
    currency = currency + vals [i].ToString ();
   }
  }
  return new DividedPirceAndCurrency (float.Parse (floatPart, System.Globalization.CultureInfo.InvariantCulture), currency);
 }

 DividedPirceAndCurrency GetUndiscountedValue (string discountedPriceText) {
  DividedPirceAndCurrency conversion = ExtractFloat (discountedPriceText);
  conversion.price = (float) System.Math.Round (conversion.price * convertDiscountToUnDiscount, 2);
  return conversion;
 }

 struct DividedPirceAndCurrency {
  public float price;
  public string currencyText;

  public DividedPirceAndCurrency (float price, string currencyText) {
   this.price = price;
   this.currencyText = currencyText;
  }
 }
}

/// <summary>
/// Carries the store's price text and currency text from the controller to PopulateDiscountedPopUp.
/// </summary>
public struct StarterLocalizedTexts {
 public string Discounted;
 public string Currency;

 public StarterLocalizedTexts (string Discounted, string Currency) {
  this.Discounted = Discounted;
  this.Currency = Currency;
 }
}
