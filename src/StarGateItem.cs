/*
 * Button handler that asks the ads integration to play the star video.
 */
using UnityEngine;
using UnityEngine.UI;


public class StarGateItem : MonoBehaviour {
	public Text MissingStars;
	public GameObject GetStarButton;

	public void ButtonGetExtraStar() {
		UnityAdsIntegration.Instance.ShowStarVideo();
	}
}
