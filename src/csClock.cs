/*
 * A per-player turn clock: main time, then up to nMaxCD extra 30-second periods. tmLeft holds the
 * seconds left in the current period and nCountDown the periods left; Set and Get exchange the
 * total in sixteenths of a second. Update counts down while unpaused, colours the digits and calls
 * NewSecond when the rounded-up second changes. NewSecond plays ticks or beeps, starts the next
 * period or calls Expire, which reports to OnTimeoutHandler. Redraws go through bDirty to
 * UpdateClock, which also records tmLast.
 */
using System.Collections;
using UnityEngine;

public class csClock : csMobileHelper {
	
    public Material LightOn, LightOff, Expired;
    public AudioClip tickSound, WarnSound;
    public GameObject ClockBody;
    public csBoard OnTimeoutHandler;
    public csSimpleColorLerp lightCIG;
    public int RID;
    public GameObject pfChoilgi = null;

    private int nCountDown = 3, nMaxCD = 3;
    private float tmLeft = 5 * 60.0f;
    private bool bPaused = true, bDirty = false, bExpired = false;

    private float tAppPaused = 0f;

    public Transform tTime, tExtend, decoLight;

    int tmLast = 0;

    public override void Start() {
        base.Start();

        // Turns the clock to face the local player when player one is someone else.
        if (csBoard.p1.RID != csSideInfo.GetMainPlayer().RID) {
            transform.RotateAround(transform.position, Vector3.up, 180.0f);
        }
    }

	// Update is called once per frame
	public override void Update () {
        if (!bPaused)
            tmLeft -= Time.deltaTime;

        // The light flashes only while the clock is running in the extra periods.
        lightCIG.tAutoFlash = nCountDown < nMaxCD && !bPaused ? 1.0f : 0.0f;
        if (bPaused)
            lightCIG.on = false;

        Color c = Color.black;
        if (nCountDown < nMaxCD) {
            // Digits are black in main time, orange in the extra periods and red in the last one.
            c = nCountDown == 0 ? Color.red : new Color(1f, 1f / 4f, 0);
        }
        tTime.renderer.material.SetColor("_Color", c);
        tExtend.renderer.material.SetColor("_Color", c);

        // tmLast changes only in UpdateClock, so NewSecond runs once per displayed second.
        if (Mathf.CeilToInt(tmLeft) != tmLast) {
            NewSecond();
        }

        if (bDirty) {
            bDirty = false;
            UpdateClock();
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus)
            tAppPaused = Time.realtimeSinceStartup;
        else {
            // Time.deltaTime does not cover the time the app was suspended, so the real time
            // elapsed is taken off a running clock.
            if (!bPaused && tAppPaused != 0)
                tmLeft -= (Time.realtimeSinceStartup - tAppPaused);

            tAppPaused = 0;
        }
    }

    IEnumerator playCountDown() {
        for (int i = 0; i < nCountDown; i++) {
            audio.PlayOneShot(WarnSound);
            yield return new WaitForSeconds(2.0f);
        }
    }

    void NewSecond() {
        if (!bPaused) {
            if (tmLeft <= 10) {
                if (tmLeft <= 0) {
                    // The post-decrement expires only when no period was left, which leaves
                    // nCountDown at -1; otherwise a new 30-second period starts and one beep plays
                    // per period left.
                    if (nCountDown-- <= 0) {
                        Expire();
                    } else {
                        tmLeft = 30;
                        
                        // Play beeps for countdown
                        if (RID == csSideInfo.GetMainPlayer().RID)
                            StartCoroutine("playCountDown");
                    }
                }
                else if (nCountDown < nMaxCD && RID == csSideInfo.GetMainPlayer().RID)
                    PlayOneShot(tickSound);
            } else if (nCountDown == 0 && RID == csSideInfo.GetMainPlayer().RID)
                PlayOneShot(tickSound);

            bDirty = true;
        }
    }

    void UpdateClock() {
        tmLast = Mathf.CeilToInt(tmLeft);

        // After expiry a negative time shows dashes, and a negative period count shows stars.
        if (tmLast < 0)
            setText(tTime, "--:--");
        else if (nCountDown < 0)
            setText(tTime, "**:**");
        else {
            int nMin = tmLast / 60;
            int nSec = tmLast % 60;
            setText(tTime, string.Format("{0:00}:{1:00}", nMin, nSec));
        }

        setText(tExtend, nCountDown < 0 ? "*" : nCountDown.ToString());
    }

    public void Set(int RID, int tmLeftSecond) {

        this.RID = RID;

        // Input is in sixteenths: 1600 gives 100 s, which is 3 periods and 10 s left in the
        // current one.
        float tmLeft = (float)tmLeftSecond / 16f;
        int nCountDown = Mathf.Min((int)(tmLeft / 30.0f), nMaxCD);
        this.nCountDown = nCountDown;
        this.tmLeft = tmLeft - nCountDown * 30;

        // When the time splits evenly into periods, one period becomes the current one: 960 gives
        // 60 s, which is stored as 1 period left plus a full 30 s.
        if(tmLeft <= (nMaxCD * 30) && this.tmLeft == 0.0f) {
            this.nCountDown --;
            this.tmLeft = 30;
        }

        bDirty = true;
    }

    public int Get() {
        // Inverse of Set: 10 s plus 3 periods gives (10 + 90) × 16 = 1600.
        return (int)((tmLeft + nCountDown * 30) * 16f);
    }

    public void Pause(bool bPause) {
        bPaused = bPause;
    }

    public bool IsCountdowned() {
        // True for a paused clock that is in the extra periods and holds a full 30-second period.
        return bPaused && nCountDown < nMaxCD && nCountDown >= 0 && tmLeft == 30;
    }

    public void Enable(bool bEnable) {
        if (!bExpired) {
            bool restore = false;
            // In the extra periods, both resuming and pausing refill the current period to 30 s,
            // so each turn starts with a full period.
            if (bPaused && bEnable && nCountDown < nMaxCD && nCountDown >= 0) {
                restore = true;
            }

            if (!bPaused && !bEnable && nCountDown < nMaxCD && nCountDown >= 0) {
                restore = true;

                // Stopping a clock in the extra periods spawns the pfChoilgi effect for half a
                // second.
                GameObject pfObj = (GameObject)(GameObject.Instantiate(pfChoilgi, transform.position	, Quaternion.identity));
                pfObj.transform.parent = transform;
                GameObject.Destroy(pfObj, 0.5f);
            }

            bPaused = !bEnable;

            if (restore)
                tmLeft = 30;

            decoLight.GetComponent<MeshRenderer>().material = bEnable ? LightOn : LightOff;
            ClockBody.transform.renderer.material.color = bEnable ? Color.white : Color.gray;
        }

        bDirty = true;
    }

    public bool Extendable() {
        return !bPaused && nCountDown < nMaxCD && nCountDown >= 0;
    }

    void Expire() {
        bPaused = true;
        decoLight.GetComponent<MeshRenderer>().material = Expired;

        OnTimeoutHandler.TimeOut(RID);
    }

    public int GetCountDown() {
        return nCountDown;
    }
}
