// Stand-in of the SysFont text plug-in: keeps its text, colour and width so the host can print them; draws nothing.
using UnityEngine;

public class SysFontText : MonoBehaviour
{
	public string Text = "";
	public Color FontColor = Color.white;
	public int MaxWidthPixels;
	public Vector3 sysFontScaler = Vector3.one;

	// A plain estimate: 16 pixels a character, 32 for a wide (non-Latin) one, no wider than MaxWidthPixels when that is set.
	public int TextWidthPixels
	{
		get
		{
			int w = 0;
			foreach (char c in Text ?? "") w += c < 0x1100 ? 16 : 32;
			return MaxWidthPixels > 0 && w > MaxWidthPixels ? MaxWidthPixels : w;
		}
	}

	public void SetMaxWidth(float pixels) { MaxWidthPixels = (int)pixels; }
	public void SetRescaler(float x, float y) { sysFontScaler = new Vector3(x, y, 1); }
	public void Update() { }
}
