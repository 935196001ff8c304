/*
 * Scrolls the renderer's main texture by moving its offset fVX and fVY units per second, starting
 * from fXPos and fYPos in Start.
 */
using UnityEngine;

public class csMaterialShift : MonoBehaviour {
   public float fXPos, fYPos;
   public float fVX, fVY;

   // Use this for initialization
   void Start(){
	   SetPos(fXPos, fYPos);
   }

   public void SetPos(float x, float y){
	   renderer.material.mainTextureOffset = new Vector2 (x, y);
   }

   public void SetMaterial(Material mat){
	   renderer.material = mat;
   }

   public void SetVelocity(float vx, float vy){
	   fVX = vx;
	   fVY = vy;
   }

   // Update is called once per frame
   void Update () {
	   // The offset accumulates without wrapping; e.g. fVX = 0.5 at 60 fps adds about 0.0083 per
	   // frame, which is 0.5 per second.
	   renderer.material.mainTextureOffset = new Vector2 (renderer.material.mainTextureOffset.x + fVX*Time.deltaTime,
			  	renderer.material.mainTextureOffset.y + fVY*Time.deltaTime);
   }

}
