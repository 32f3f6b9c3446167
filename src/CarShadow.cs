/*
 * Moves and fades a shadow object from a ground distance: close to the ground it follows the car's
 * height and fades in, and otherwise it fades out at a speed that depends on the distance.
 */
using UnityEngine;

public class CarShadow : MonoBehaviour
{
	public Material CarshadowMaterial;
	public GameObject shadowObject;

	private Vector3 localPos;

	public Color shadowColor;

	void Start()
	{
		CarshadowMaterial = shadowObject.GetComponent<Renderer>().material;
		localPos = shadowObject.transform.localPosition;
	}

	float fadeToNothing = 0.2f;

	public void UpdateShadow(float dist)
	{
		if (dist > -1 && dist < 0.2f)
		{
			// For example, dist 0.05 gives y = -0.1 + 0.081 = -0.019, so the shadow sits lower as
			// the car rises.
			localPos.y = -0.1f + (0.131f - dist); // 0.131 == 13.1mm between DistToGround and Shadow.y
			shadowObject.transform.localPosition = localPos;

			if (fadeToNothing < 0.1f)
			{
				fadeToNothing += Time.deltaTime;
				shadowColor.a = fadeToNothing;
				CarshadowMaterial.SetColor("_TintColor", shadowColor);
			}
		}
		else
		{
			if (fadeToNothing > 0)
			{
				// For non-negative distances the fade speed per second equals dist (0.5 gives
				// 0.5/s), while a negative distance fades at 20/s.
				fadeToNothing -= (dist >= 0 ? (0.2f * (dist * 5)) : 20) * Time.deltaTime;
				shadowColor.a = fadeToNothing;
				CarshadowMaterial.SetColor("_TintColor", shadowColor);
			}
		}
	}
}
