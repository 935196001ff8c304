/*
 * Turns mouse and touch input into down, up, click and double-click events for the object's own
 * collider. Each Update raycasts from myCam to check the pointer is over this collider; releasing
 * over it after a press fires OnClick, which sends id to handler and plays a success or failure
 * sound by its answer. The static block halts every button.
 */
using UnityEngine;

public class csSimpleButton : csMobileHelper
{
	public int	id;
	public csMobileHelper	handler;
	public csSimpleColorLerp	react;
	public bool	strictTouch;
	public Camera myCam;

	public static bool	block= false;

	public override void Start ()
	{
		base.Start ();
		
		if (myCam == null)
			FindProperCamera();
	}

	/// <summary>
	/// Camera.main serves by default and on layer 8; layer 0 takes a camera named
	/// Camera:UnitFollow, and layers 10 and 31 take their named camera only when rooted at this
	/// object's parent, switching strictTouch on.
	/// </summary>
	void FindProperCamera()
	{
		myCam = Camera.main;
		if (gameObject.layer == 8)
			return ;	// default camera is okay
		// check and decide if multiple cameras is managing its layer.
		foreach (Camera cam in Camera.allCameras)
			switch (gameObject.layer)
			{
			case 0:
				if (cam.name == "Camera:UnitFollow")
					myCam = cam;
				break;
			case 10:
				if (cam.name == "Camera:Document")
				{
					// document is the sub-object of cam
					strictTouch = true;
					if (IsMyLineage(cam.transform, 1))
						myCam = cam;
				}
				break;
			case 31:
				if (cam.name == "Camera:Overlay")
				{
					// document is the sub-object of cam
					strictTouch = true;
					if (IsMyLineage(cam.transform, 1))
						myCam = cam;
				}
				break;
			}
	}

	/// <summary>
	/// Compares the root of t with up to nLimit ancestors, starting at the parent.
	/// </summary>
	private bool IsMyLineage(Transform t, int nLimit = 1)
	{
		Transform p = transform.parent;

		for (int i = 0; i < nLimit; i++)
		{
			if (t.root == p)
				return true;
			p = p.parent;
		}
		return false;
	}

	bool IsTouched(Vector3 posScreen)
	{
		if (myCam == null)
			FindProperCamera();

		Ray	ray = myCam.ScreenPointToRay(posScreen);
		// With strictTouch, a ray masked to this layer is tried first (layer 10 gives mask 1024);
		// if it hits nothing, an unmasked ray decides.
		RaycastHit	hit;

		// first try - layer specific.
		if (strictTouch && Physics.Raycast(ray, out hit, float.PositiveInfinity, (1 << gameObject.layer)))
		{
			return hit.collider == collider;
		} else
		// differ UI from background
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
		{
			return hit.collider == collider;
		}

		return false;
	}	

	bool	_bPushed = false;
	float	tDoubleClick;
	int		fingerID = -1;
	
	public override void Update ()
	{
		if (block)
		return;

		// support multi-touch
		if (Input.GetMouseButtonDown(0) && IsTouched(Input.mousePosition))
		{
			_bPushed = true;
			OnDown();
			return;
		}
		if (Input.GetMouseButtonUp(0) && _bPushed) {
			_bPushed = false;
			if (IsTouched(Input.mousePosition))
				OnClick();
			OnUp();
			return;
			}

		foreach (Touch touch in Input.touches)
		{
			if (IsTouched(touch.position))
			{
				switch (touch.phase)
				{
				// Moved just breaks, so only Began starts a push and records the finger; Ended
				// acts only for that finger.
				case TouchPhase.Began:
				case TouchPhase.Moved:
					if (touch.phase == TouchPhase.Moved)
						break;
					fingerID = touch.fingerId;
					_bPushed = true;
					OnDown();
					break;
				case TouchPhase.Ended:
					if (fingerID != touch.fingerId) break;
					fingerID = -1;
					if (_bPushed) {
						OnUp();
						OnClick();
					}
					_bPushed = false;
					break;
				}
			}
			else
			// touch arrived but not right on collider.
			// 	or moved starting from here
			if (fingerID == touch.fingerId)
			{
				fingerID = -1;
				OnUp();
			}
		}
	}

	protected virtual void OnDown()
	{
		if (react)
			react.on = true;
		// double click support
		if (Time.time < tDoubleClick) {
			tDoubleClick = 0;
			OnDblClick();
		}
		else
			tDoubleClick = Time.time + 0.5f;
	}

	protected virtual void OnUp()
	{
		if (react)
			react.on = false;
	}

	protected virtual void OnClick()
	{
		csSimpleSpotSound.Create(handler && handler.OnClick(id) ? "Button" : "ButtonFail");
	}

	protected virtual void OnDblClick()
	{
	}
}
