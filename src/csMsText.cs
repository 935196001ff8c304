/*
 * Shows text through one of two backends: a SysFontText on devices, or the TextMesh tmDebug in the
 * Windows editor. Awake removes the backend that is not used. When idText is not NONE, the text
 * comes from csText, and OnLocaleChanged fetches it again. UpdateText can derive a width limit in
 * font pixels from the screen width of tLimitBox before handing the text to the active backend.
 */
using UnityEngine;
using System;

public class csMsText : MonoBehaviour {
	private const float fontScale = 0.0025f;
	public string strText;
	public csText.Type idText;
	
	public SysFontText sft;

	public TextMesh tmDebug;
	public Transform tLimitBox;
	public float fLimitBoxPixel = 0;
	public float fLimitRatio = 0.90f;

	// Use this for initialization
	void Awake () {
		// Outside the editor, tmDebug is also set to null so later null checks pick the sft path.
		if(Application.platform == RuntimePlatform.WindowsEditor){
			if(sft)
				Destroy(sft.gameObject);
		}
		else {
			if(tmDebug)
				Destroy(tmDebug.gameObject);
			tmDebug = null;
			
			if(sft)
				sft.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The 0 limit passed here is replaced in UpdateText whenever fLimitBoxPixel is positive.
	/// </summary>
	void Start () {
		if(sft)
			sft.SetRescaler(fontScale, fontScale);
		if(idText != csText.Type.NONE)
			strText = csText.get(idText);

		UpdateText(strText, 0);
	}
	
	public void OnLocaleChanged(){
		if(idText != csText.Type.NONE){
			strText = csText.get(idText);
			UpdateText(strText);
		}
	}
	
	public MeshRenderer GetRenderer(){
		if(sft)
			return sft.transform.GetComponent<MeshRenderer>();
		else 
			return tmDebug.transform.GetComponent<MeshRenderer>();
	}

	/// <summary>
	/// In the editor path, width is the screen distance between the world origin and a point
	/// bounds.size.x along x, measured with the main camera.
	/// </summary>
	public float GetPixelWidth(){
		if(sft)
			return (float) sft.TextWidthPixels;

		MeshRenderer mr = tmDebug.transform.GetComponent<MeshRenderer>();
		return Camera.main.WorldToScreenPoint(new Vector3(mr.bounds.size.x, 0,0)).x - Camera.main.WorldToScreenPoint(Vector3.zero).x;
	}
	
	public void SetColor(Color color) {
		if(sft != null)
			sft.FontColor = color;
		if(tmDebug != null)
			tmDebug.color = color;
	}

	/// <summary>
	/// Converts a screen-pixel width into world units through the main camera, then divides by the
	/// font scaler and the object's lossy scale to get the width in font pixels.
	/// </summary>
	public void SetWordWrap(int pixelWidth){
		if(sft){
			float w = Camera.main.ScreenToWorldPoint(new Vector3(pixelWidth, 0,0)).x - Camera.main.ScreenToWorldPoint(Vector3.zero).x;

			sft.MaxWidthPixels = (int)(w / sft.sysFontScaler.x / transform.lossyScale.x);
		}
	}

	/// <summary>
	/// scale is the number of screen pixels that one fontScale step spans in the text's local
	/// space. Example: a box 300 px wide with scale 0.5 gives 600 font pixels, times 0.9 = 540.
	/// Once fLimitBoxPixel is positive it overrides any widthLimitPixel passed in. sft.Update()
	/// applies the change at once.
	/// </summary>
	public void UpdateText(string strNew, float widthLimitPixel=0) {
		strText = strNew;
		if(tLimitBox){
			float scale;
			if(sft != null)
				scale = Camera.main.WorldToScreenPoint(sft.transform.TransformPoint(new Vector3(fontScale,0,0))).x - Camera.main.WorldToScreenPoint(sft.transform.TransformPoint(Vector3.zero)).x;
			else
				scale = Camera.main.WorldToScreenPoint(tmDebug.transform.TransformPoint(new Vector3(fontScale,0,0))).x - Camera.main.WorldToScreenPoint(tmDebug.transform.TransformPoint(Vector3.zero)).x;
			float w = Camera.main.WorldToScreenPoint(tLimitBox.renderer.bounds.max).x - Camera.main.WorldToScreenPoint(tLimitBox.renderer.bounds.min).x;
			fLimitBoxPixel = Mathf.Abs(w / scale) * fLimitRatio;
		}
		if(fLimitBoxPixel > 0)
			widthLimitPixel = fLimitBoxPixel;

		if(sft != null){
			sft.SetMaxWidth(widthLimitPixel);
			sft.Text = strNew;
			sft.Update();
		}
		else if(tmDebug != null)
			tmDebug.text = strNew;
	}
	
	/// <summary>
	/// Sets the rotation to identity while reading the bounds so the size is unrotated, then
	/// restores the original rotation.
	/// </summary>
	Vector2 GetNormalArea(Renderer ren){
		Quaternion iniRot = ren.gameObject.transform.rotation;
		ren.gameObject.transform.rotation = Quaternion.identity;
		Vector2 vSize = new Vector2(ren.bounds.size.x, ren.bounds.size.y);
		ren.gameObject.transform.rotation = iniRot;
		
		return vSize;
	}
}
