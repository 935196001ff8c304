/*
 * Eases a renderer's tint or a light's colour toward onColor or offColor, brightening at rate 8
 * and fading at 3 per second.
 */
using UnityEngine;

public class csSimpleColorLerp : MonoBehaviour
{
	public bool on;
	public float tAutoFlash;	// period to flash in second.
	public Color onColor = Color.white;
	public Color offColor = Color.black;

	string strProperty = "_TintColor";
	float tElapse;
	Color curColor;

	void Awake()
	{
		if (renderer && renderer.material.HasProperty("_Color"))
			strProperty = "_Color";
		curColor = GetColor();
	}

	// Update is called once per frame
	void Update ()
	{
		bool bOn = on;
		if (tAutoFlash != 0) {
			tElapse += Time.deltaTime;
			// A non-zero tAutoFlash overrides on with a sine wave: on for the first half of each
			// period.
			bOn = Mathf.Sin(tElapse * 3.1415f * 2.0f / tAutoFlash) > 0;
		}

		curColor = Color.Lerp(curColor, bOn ? onColor : offColor, Time.deltaTime * (bOn ? 8 : 3));

		if (renderer)
			renderer.material.SetColor(strProperty, curColor);
		if (light)
			light.color = curColor;

	}

	public Color GetColor()
	{
		if (renderer)
			return renderer.material.GetColor(strProperty);
		if (light)
			return light.color;
		return curColor;
	}

}
