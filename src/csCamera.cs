/*
 * Animates the camera between a top-down pose and an angled side pose, blending position, rotation
 * and field of view over tAnimation seconds. Clicks, setView and UpdateView only set the target
 * view and a start time in tStart. Update does all the movement each frame. When a blend ends,
 * Update commits bTopView, fires cbViewChange and sets tStart to -1 so nothing moves until the
 * next request.
 */
using UnityEngine;


public class csCamera : csMobileHelper {

    public delegate void OnCamera_ViewChanged(bool bTopView);
    public OnCamera_ViewChanged cbViewChange = null;

    public bool bTopView = false;
    public bool bWantTopView = false;
    private float tStart = 0f;

    private bool bFocusOnBottom = true;

    public float tAnimation = 2f;
    public Vector3 TopPosition = Vector3.zero;
    public Vector3 TopRotation = new Vector3(90f, 0f, 0f);
    public float TopFOV = 28.9f;

    public Vector3 SidePosition = new Vector3(0f,-2.496014f,-15.91166f);
    public Vector3 SideRotation = new Vector3(48f,0f,0f);
    public float SideFOV = 22f;

    public bool FOVAdjust = true;

    public override void Update() {
        // A tStart of -1 means no blend is running.
        if (tStart == -1f)
            return;

        float per = Mathf.Clamp((Time.time - tStart) / tAnimation, 0f, 1f);

        if (per == 1f) {
            bTopView = bWantTopView;
            tStart = -1f;

            if (cbViewChange != null) 
                cbViewChange(bTopView);
        }

        // per runs from 0 at the top pose to 1 at the side pose, so a move toward the top view
        // reverses it.
        if (bWantTopView)
            per = 1f - per;


        Vector3 pos =SidePosition;
        Vector3 rot = SideRotation;

        // Moving the focus off the bottom mirrors the side pose: z is negated and the pitch
        // becomes 180 minus itself, so 48° turns into 132°.
        if (!bFocusOnBottom) {
            pos.z = - pos.z;
            rot.x = 180 - rot.x;
        }

        transform.localPosition = Vector3.Lerp(TopPosition, pos, per);
        transform.localRotation = Quaternion.Lerp(Quaternion.Euler(TopRotation), Quaternion.Euler(rot), per);
        camera.fieldOfView = Mathf.Lerp(TopFOV, SideFOV, per);

        if (FOVAdjust) {
            // On a screen narrower than the default aspect, ratio is below 1 and the FOV widens;
            // at a ratio of 0.8, 22° becomes 27.5°.
            float ratio = ((float) Screen.width / DefaultScreenWidth) / ((float)Screen.height / DefaultScreenHeight);
            if (ratio < 1.0)
                camera.fieldOfView /= ratio;
        }
    }

    public override void OnClick(csButton button) {	base.OnClick(button);
        ChangeView();
    }

    void ChangeView() {
        tStart = Time.time;
        bWantTopView = !bTopView;
    }

    public void Reset() {
        // With tStart at 0, per clamps to 1 once Time.time reaches tAnimation, so the next Update
        // snaps straight to the target pose.
        tStart = 0f;
    }

    public void setView(bool bTopView) {
        if (this.bTopView == bTopView)
            return;

        bWantTopView = bTopView;
        tStart = 0f;
    }

    public void UpdateView(bool bFocusOnBottom) {
        if (this.bFocusOnBottom == bFocusOnBottom)
            return;

        bWantTopView = bTopView;
        // A start time tAnimation seconds ahead holds per at 0. The opposite pose shows for that
        // long, then the camera blends back into the current view with the new focus side.
        tStart = Time.time + tAnimation;
        this.bFocusOnBottom = bFocusOnBottom;
    }
}
