/*
 * Animates a transform in FixedUpdate with a bounce, a scale pump or a Z swing, replaying every
 * tInterval seconds when bRepeat is set, and eases back to the pose saved in Start when switched
 * off.
 */
using UnityEngine;

public class csSimpleMotion : MonoBehaviour
{
	public enum Motion
	{
		Jump,
		SwingZ,
		Pump,
	}

	public Motion	motion;
	public bool		bRepeat	= true, bOn;
	public float	tInterval	= 3;

	Vector3 position, scale;
	Quaternion	rotation;
	float	v;
	float	tN;

	void Start()
	{
		position = transform.localPosition;
		scale = transform.localScale;
		rotation = transform.localRotation;
	}

	public void DoIt(bool bOn)
	{
		this.bOn = bOn;
		v = 0.0f;
	}

	public void Reset()
	{
		transform.localPosition = position;
		transform.localScale = scale;
		transform.localRotation = rotation;
	}

	public void DoMotion(Motion motion, bool bRepeat = true, float tInterval = 3.0f)
	{
		this.bRepeat = bRepeat;
		this.motion = motion;
		this.tInterval = tInterval;
		tN = tInterval;
		v = 3;
		bOn = true;
		Reset();
	}
	
	// Update is called during actual simuation
	void FixedUpdate ()
	{
		if (bOn) {
				tN -= Time.deltaTime;
			
			// After DoIt, tN is still 0 from the off branch, so the first step resets the timer
			// and, with bRepeat, kicks v to 3.
			if (tN < 0) {
				if (bRepeat) {
					tN = tInterval;
					v = 3;
				}
				else
					bOn = false;
			}

		switch (motion)
		{
		case Motion.Jump:
			Vector3 p = transform.localPosition;
			p.y += v * Time.deltaTime;
			v -= 9.8f * Time.deltaTime;
			
			if (p.y <= position.y)
			{
				// Reaching the rest height mirrors the overshoot and reverses v at half speed;
				// upward speeds up to 1 are zeroed so the bounce settles.
				p.y = position.y - (p.y - position.y);
				v = v * -0.5f;
				if (v >= 0.0f && v <= 1.0f)
					v = 0.0f;
			}
			
			transform.localPosition = p;
				break;
			
			case Motion.Pump:
			Vector3 s = transform.localScale;
			s.y += v * Time.deltaTime;
			v -= 9.8f * Time.deltaTime;
			
			if (s.y <= scale.y)
			{
				s.y = scale.y - (s.y - scale.y);
				v = v * -0.5f;
				if (v >= 0.0f && v <= 1.0f)
					v = 0.0f;
			}
			// x and z follow y.
			s.x = s.y;
			s.z = s.y;
			
			transform.localScale = s;
				break;

			case Motion.SwingZ:
				v += 0.13f;
				// Each step rotates by Mathf.Cos(v) * 1.52 degrees, swinging back and forth as v
				// grows.
				transform.Rotate(0.0f, 0.0f, Mathf.Cos(v) * 1.52f);
				break;
			}
		}
		else
		{
			tN = 0.0f;
			// if off, then get back to origin.
			if (motion == Motion.Jump)
				transform.localPosition = Vector3.Lerp(transform.localPosition, position, 5.0f * Time.deltaTime);
			if (motion == Motion.Pump)
				transform.localScale = Vector3.Lerp(transform.localScale, scale, 5.0f * Time.deltaTime);
			if (motion == Motion.SwingZ)
				transform.localRotation = Quaternion.Lerp(transform.localRotation, rotation, 5.0f * Time.deltaTime);
		}
	}
}
