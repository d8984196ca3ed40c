/*
 * Holds the profile image and the two text fields for one friend's entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendPanel : MonoBehaviour
{

	public Image profileImage;
	public Text scoreText;
	public Text nameText;
}
