using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A vertical list: rows are stacked downward under this object in the order they are added and
/// scroll when a touch is dragged.
/// </summary>
public class csScrollView1 : csMobileHelper
{
	private List<Transform>	lines = new List<Transform>();
	private List<float>	heights = new List<float>();
	private float	fScroll = 0;
	private bool	bDirty = true;

	public GameObject GetLineObject(int i)
	{
		if (i < 0 || i >= lines.Count || !lines[i])
			return null;
		return lines[i].gameObject;
	}

	public void AddLine(Transform t, float height)
	{
		if (lines.Contains(t))
			return;
		t.parent = transform;
		t.localRotation = Quaternion.identity;
		lines.Add(t);
		heights.Add(height);
		bDirty = true;
	}

	public void SetDirty()
	{
		bDirty = true;
	}

	public override void Update()
	{
		foreach (Touch touch in Input.touches) {
			if (touch.phase == TouchPhase.Moved) {
				fScroll += ScreenToLocalY(touch.position, touch.deltaPosition);
				bDirty = true;
				break;
			}
		}
		if (bDirty)
			Layout();
	}

	/// <summary>
	/// The drag's length along this view's up axis in its own units, measured at this view's depth.
	/// </summary>
	float ScreenToLocalY(Vector2 pos, Vector2 delta)
	{
		Camera cam = Camera.main;
		float z = cam.WorldToScreenPoint(transform.position).z;
		Vector3 a = cam.ScreenToWorldPoint(new Vector3(pos.x - delta.x, pos.y - delta.y, z));
		Vector3 b = cam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, z));
		return transform.InverseTransformPoint(b).y - transform.InverseTransformPoint(a).y;
	}

	void Layout()
	{
		bDirty = false;
		float total = 0;
		for (int i = 0; i < heights.Count - 1; i++)
			total += heights[i];
		fScroll = Mathf.Clamp(fScroll, 0, total);

		float y = fScroll;
		for (int i = 0; i < lines.Count; i++) {
			if (lines[i])
				lines[i].localPosition = new Vector3(0, y, 0);
			y -= heights[i];
		}
	}
}
