using UnityEngine;

public class csShadow : csMobileHelper
{
	public Transform plane;
	public Vector3 drLight;
	public Transform Shadow;

	public override void Update()
	{
		// The height includes a fifth of the object's scale, so even a resting object casts an
		// offset shadow.
		float h = transform.position.y - plane.transform.position.y + transform.localScale.x * 0.2f;

		// it might be better HSR algorithm when any objects above plane.
		Shadow.position = new Vector3(transform.position.x + drLight.x * h, plane.position.y + 0.02f,
			transform.position.z + drLight.z * h);

	}
}
