/*
 * Draws immediate-mode GUI lines in a normalized space stretched over the screen area covered by a
 * world object's bounds. Initialize projects the bounds' min and max corners through a camera into
 * GUI coordinates, with y pointing down, and stores the width, height and top-left origin.
 * DrawLine then scales its inputs by that size and adds the origin, so (0,0) lands on the origin
 * and (1,1) on the far corner. The last unscaled end point is kept so DrawLineTo can continue a
 * polyline. Drawing uses GUI calls, so it has to run inside OnGUI.
 */
using UnityEngine;

public class csGraphics {
   public Texture2D lineTex;                  //a texture for the line
   private Vector2 ptOrg = Vector2.zero;
   private Vector2 ptLast = Vector2.zero;
   private float ASW, ASH;
   private Camera myCam;

   public void Initialize(GameObject go, Camera cam) {
	   Initialize(GetBounds(go.transform), cam);
   }
   
   /// <summary>
   /// Example: if the corners project to GUI x 100..300 and y 250 (min) and 50 (max), then ASW =
   /// 200, ASH = 200 and the origin is (100,50), so the input point (0.5,0.25) is drawn at
   /// (200,100).
   /// </summary>
   public void Initialize(Bounds b, Camera cam) {
	   myCam = cam;
	   Vector2 ptMin = WorldToScreenPoint(b.min);
	   Vector2 ptMax = WorldToScreenPoint(b.max);
	   ASW = (ptMax - ptMin).x;
	   ASH = (ptMin - ptMax).y;
	   Translate(ptMin.x, ptMax.y);
   }
   
   /// <summary>
   /// Camera.WorldToScreenPoint has its origin at the bottom-left and GUI has it at the top-left,
   /// so y is flipped against the camera's pixelHeight.
   /// </summary>
   public static Vector2 WorldToScreenPoint(Camera cam, Vector3 v) {
	   Vector3 p = cam.WorldToScreenPoint(v);
	   return new Vector2(p.x, cam.pixelHeight - p.y);
   }
   
   public Vector2 WorldToScreenPoint(Vector3 v) {
	   Vector3 p = myCam.WorldToScreenPoint(v);
	   return new Vector2(p.x, myCam.pixelHeight - p.y);
   }
   
   public void Translate(float x, float y){
	   ptOrg = new Vector2(x, y);
   }
   
   public void Translate(Vector2 ptOrg){
	   this.ptOrg = ptOrg;
   }

   /// <summary>
   /// An inactive object gives an empty Bounds, and an object with a renderer returns the
   /// renderer's bounds without looking at its children. Otherwise the children's non-empty bounds
   /// are merged; the zero-size start box is replaced by the first non-empty child so the parent's
   /// own position is not included. With no non-empty child, the result is a zero-size box at
   /// t.position.
   /// </summary>
   public static Bounds GetBounds(Transform t) {
		if(!t.gameObject.activeSelf)
			return new Bounds();

		if(t.renderer)
			return t.renderer.bounds;

		Bounds bound = new Bounds(t.position, Vector3.zero);
		for(int i=0; i<t.childCount; i++){
			Transform tc = t.GetChild(i).transform;
			Bounds interBound = GetBounds(tc);
			if(interBound.size != Vector3.zero){
				if(bound.size == Vector3.zero)
					bound = interBound;
				else
					bound.Encapsulate(interBound);
			}
		}
		
		return bound;
   }

   public void DrawLine(Vector2 pointA, Vector2 pointB) {
      DrawLine(pointA, pointB, GUI.contentColor, 1.0f);
   }
   
   public void DrawLine(Vector2 pointA, Vector2 pointB, Color color) {
      DrawLine(pointA, pointB, color, 1.0f);
   }

   public void DrawLine(Vector2 pointA, Vector2 pointB, float width) {
      DrawLine(pointA, pointB, GUI.contentColor, width);
   }
   
   public void DrawLine(float x0, float y0, float x1, float y1) {
      DrawLine(new Vector2(x0, y0), new Vector2(x1, y1), GUI.contentColor, 1.0f);
   }

   public void DrawLine(float x0, float y0, float x1, float y1, Color color) {
      DrawLine(new Vector2(x0, y0), new Vector2(x1, y1), color, 1.0f);
   }

   public void DrawLine(float x0, float y0, float x1, float y1, float width) {
      DrawLine(new Vector2(x0, y0), new Vector2(x1, y1), GUI.contentColor, width);
   } 

   /// <summary>
   /// ptLast keeps the unscaled pointB, so DrawLineTo also takes normalized input. The 1x1 texture
   /// is made on first use and tinted through GUI.color. Rotating the GUI around pointA and drawing
   /// a length-by-width rect from pointA gives the segment, and the matrix and color are restored
   /// afterwards.
   /// </summary>
   public void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width) {
	  ptLast = pointB;
	  pointA.x = (int)(pointA.x * ASW + ptOrg.x);
	  pointA.y = (int)(pointA.y * ASH + ptOrg.y);
	  pointB.x = (int)(pointB.x * ASW + ptOrg.x);
	  pointB.y = (int)(pointB.y * ASH + ptOrg.y);
	  if(!lineTex){
		  lineTex = new Texture2D(1, 1);
	  }
      Color savedColor = GUI.color;
      GUI.color = color;
      Matrix4x4 savedMatrix = GUI.matrix;
      // Atan2 returns radians while RotateAroundPivot takes degrees, hence the conversion.
      float angle = Mathf.Atan2(pointB.y - pointA.y, pointB.x - pointA.x) * 180f / Mathf.PI;
      float length = (pointA - pointB).magnitude;
      GUIUtility.RotateAroundPivot(angle, pointA);
      GUI.DrawTexture(new Rect(pointA.x, pointA.y, length, width), lineTex);
      GUI.matrix = savedMatrix;
      GUI.color = savedColor;
   }

   /// <summary>
   /// Continues from the end of the last DrawLine; before any DrawLine, ptLast is (0,0), which maps
   /// to the origin.
   /// </summary>
   public void DrawLineTo(float x, float y) {
      DrawLine(ptLast, new Vector2(x, y), GUI.contentColor, 1.0f);
   }

   public void DrawLineTo(float x, float y, Color color) {
      DrawLine(ptLast, new Vector2(x, y), color, 1.0f);
   }

   public void DrawLineTo(float x, float y, float width) {
      DrawLine(ptLast, new Vector2(x, y), GUI.contentColor, width);
   } 
}
