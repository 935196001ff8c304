/*
 * Spins an Earth model idly or eases it toward a chosen orientation, keeping a space-view camera
 * and a sun transform in step. Start places 20 hidden city objects on the surface; EnlightenCity
 * and SetDestination show them by index. fRPS selects the mode: above zero Update spins at that
 * many revolutions per second, zero or less it lerps toward aDst, and SetIdle returns to spinning.
 */
using UnityEngine;

public class csEarth : csMobileHelper {
    public Camera SpaceView;
    public Transform Sun;

	private float fStartRotate = 0;
    public float fRPS = 0.02f;
    private Quaternion aDst = Quaternion.identity;

    private GameObject[] City = new GameObject[20];

	public override void Start () {
		base.Start();
        if(transform.renderer) {
            for(int n = 0; n < 20; n++) {
                // The radius passed is half the renderer's bounds width.
                City[n] = csCity.CreateOnEarth(n, transform, transform.renderer.bounds.size.x / 2);
                City[n].SetActive(false);
            }
        }
	}
	
    public void EnlightenCity(int nType) {
        City[nType].SetActive(true);
    }

    public void SetIdle() {
        fRPS = 0.02f;
    }
    public void SetDestination(Vector2 ab, int nTargetCity = -1, bool bInstantly = false) {
        // Target is a tilt of ab.y about the left axis after a turn of ab.x about the up axis.
        aDst = Quaternion.AngleAxis(ab.y, Vector3.left) * Quaternion.AngleAxis(ab.x, Vector3.up);
        if (bInstantly) {
            transform.rotation = aDst;
            if (SpaceView)
                SpaceView.transform.rotation = transform.rotation;
        }
        else {
            fRPS = 0;
            fStartRotate = Time.time;
            if (nTargetCity >= 0) City[nTargetCity].SetActive(true);
        }
    }

	public override void Update () {
        if (fRPS <= 0) {
            // t rises from 0 to 1 over 4 seconds after SetDestination; since each frame lerps from
            // the current rotation, the approach speeds up and ends exactly on aDst.
            float t = Mathf.Clamp((Time.time - fStartRotate) / 4, 0, 1);
            transform.rotation = Quaternion.Lerp(transform.rotation, aDst, t);
        }
        else {
            transform.Rotate(Vector3.up, Time.deltaTime * -360 * fRPS);
            // Pulls the rotation toward pure yaw, slowly removing any tilt left from a
            // destination.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.AngleAxis(transform.rotation.eulerAngles.y, Vector3.up), 0.02f);
        }
        if (SpaceView) {
            if (fRPS == 0)
                SpaceView.transform.rotation = Quaternion.Lerp(SpaceView.transform.rotation, transform.rotation, 0.5f);
            else
                SpaceView.transform.Rotate(Vector3.up, Time.deltaTime * 360 * fRPS / 10);
        }
        if (Sun) {
            float y, z;
            if (fRPS <= 0)
                y = 0;
            else
                y = -360f / 6;
            // Tilt follows the day of the year between -23.5 and +23.5 degrees: day 0 gives
            // cos(180°), so -23.5, and about day 182 gives +23.5.
            z = Mathf.Cos(Mathf.PI * ((float)System.DateTime.Now.DayOfYear / 365 * 360 + 180) / 180) * 23.5f;
            Sun.rotation = Quaternion.Lerp(Sun.rotation, Quaternion.AngleAxis(z, Vector3.forward) * Quaternion.AngleAxis(y, Vector3.up), 0.014f);
        }
        transform.localScale = transform.localScale;
	}
}
