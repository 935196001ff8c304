/*
 * Base MonoBehaviour for screens. Start plays the attached AudioSource according to the global
 * music and effect switches, and SetGUIMatrix scales GUI drawing from an 800x480 design size. The
 * static helpers set text down a transform tree and play animations forward or reversed. Empty
 * virtual hooks (Update, OnClick, OnDlgReturn) are left for subclasses such as csGameHelper to
 * override.
 */
using UnityEngine;

public class csMobileHelper : MonoBehaviour {
	public static AudioSource AudioSourceLooping;
	
	//default design resolution. Unity Player과 Inspector의 Display해상도를 일치시킬 것. 
	public static float DefaultScreenWidth = 800;
	public static float DefaultScreenHeight = 480;

    public static bool bMusic = true;
    public static bool bEffect = true;
    /// <summary>
    /// A looping source counts as music and a non-looping one as an effect; the looping one is
    /// stored in the static AudioSourceLooping, where a later looping source replaces it.
    /// </summary>
    public virtual void Start() {
		if(audio!=null){
			if(bMusic && audio.loop || bEffect && !audio.loop){
	            audio.Play();
				if(audio.loop)
					AudioSourceLooping = audio;
			}
		}
		
		useGUILayout = false;
    }
	
	public void PlayOneShot(AudioClip effect){
		if(audio!=null && bEffect)
			audio.PlayOneShot(effect);
	}

   public virtual void Update() {
   }
   
   /// <summary>
   /// Example: a 1600x960 screen gives a scale of 2 by 2; a screen with a different aspect ratio is
   /// stretched unevenly.
   /// </summary>
   public void SetGUIMatrix(){
	   float scaleV = Screen.height / DefaultScreenHeight;
       float scaleH = Screen.width / DefaultScreenWidth;
       GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scaleH, scaleV, 1.0f));
   }
   
   public static Vector3 FindUIPosition(Camera cm, float x, float y, float z){
	   return cm.cameraToWorldMatrix.MultiplyPoint3x4(new Vector3(x, y, z));
   }

   public virtual void OnClick(csButton button) { }
   public virtual bool OnClick(int idButton, object param=null) { return true; }
   public virtual bool OnDlgReturn(csDialog dialog) { return true; }
   
   public static bool setText(GameObject go, string strTitle){
	   return setText(go.transform, strTitle);
   }
   
   /// <summary>
   /// Searches depth-first and stops at the first match, checking TextMesh before csMsText at each
   /// node; returns false if the transform is null or nothing in the subtree can take text.
   /// </summary>
   public static bool setText(Transform tr, string strTitle){
	   if(!tr)
		   return false;
	   
	   TextMesh tm = tr.GetComponent<TextMesh>();
	   if(tm){
		   tm.text = strTitle;
		   return true;
	   }
	   
	   csMsText tmt = tr.GetComponent<csMsText>();
	   if(tmt){
		   tmt.UpdateText(strTitle);
		   return true;
	   }
	   
	   for(int i=0; i<tr.childCount; i++){
		   Transform tc = tr.GetChild(i).transform;
		   if(setText(tc, strTitle))
			   return true;
	   }
	   
	   return false;
   }

	/// <summary>
	/// Forward plays from time 0 at speed 1, and reverse plays from the end at speed -1. If the
	/// object's animation is already playing it is blended in rather than restarted, so the current
	/// clip is not stopped. The object and the named state must exist.
	/// </summary>
	public Animation ShowAnimation(string strGameObject, string strAnimation, bool bForward = true)
	{
		GameObject go = GameObject.Find(strGameObject);   
		AnimationState state = go.animation[strAnimation];
		if (bForward)
		{
			state.speed = 1;
			state.time  = 0;
		}
		else
		{
			state.speed = -1;
			state.time  = state.length;
		}
		
		if (go.animation.isPlaying)
		{
			go.animation.Blend(strAnimation);
		}
		else
		{
			go.animation.Play(strAnimation);
		}

		return go.animation;
	}

}
