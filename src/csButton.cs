using UnityEngine;

/// <summary>
/// A touch button that passes itself to its handler's OnClick(csButton); touch detection and camera
/// choice are csSimpleButton's. bToggle flips on each click.
/// </summary>
public class csButton : csSimpleButton
{
	public int	buttonID;
	public bool	bToggle;

	protected override void OnClick()
	{
		bToggle = !bToggle;
		if (handler)
			handler.OnClick(this);
	}

	public void setText(string strText)
	{
		setText(transform, strText);
	}

	/// <summary>
	/// Sets the text and shrinks t's scale so the text is no wider than width in world units.
	/// </summary>
	public static void setScaledText(ref Transform t, string strText, float width)
	{
		setText(t, strText);
		float w = csGraphics.GetBounds(t).size.x;
		if (w > width && width > 0)
			t.localScale = t.localScale * (width / w);
	}
}
