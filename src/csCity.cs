/*
 * Handles city achievements for cities numbered 0 to 19, which index the star, latitude and
 * longitude tables. OnEvent turns a text event into a city number. If the city is new, it marks it
 * open in the achievements and in the status bit set, adds its stars to the player's score, saves,
 * and shows a city card pinned to the camera for 5 seconds. Create picks the open or empty card
 * prefab, and Start fills the card from the city's two-line text. CreateOnEarth and getCityAngle
 * place cities on a globe from the tables.
 */
using System.Collections;
using UnityEngine;

public class csCity : csMobileHelper {
	public int nType;
	public bool bAnimation;
	public Transform txtTitle, txtInfo, imgCity;
	public static long newAC = 0;
	public static long status = 0;
	static int[] CityStar = new int[]{ 
		1, 1, 1, 1, 1, 1, 2, 3, 2, 3,
		1, 2, 2, 2, 2, 2, 3, 2, 1, 1
	};
	static float[] Latitude = new float[] {
		37.34f, 35.40f, 37.58f, 41.54f, 41.01f, -22.91f, -33.51f, 39.55f, 14.20f, 40.68f,
		30.03f, 36.10f, -27.90f, 51.30f, 41.23f, 11.33f, 18.58f, 48.51f, 55.80f, 34.03f
		};
	static float[] Longitude = new float[] {
		126.58f, 139.45f, 23.43f, 12.30f, 28.58f, -43.19f, 151.12f, 116.25f, 100.33f, -74.04f,
		31.13f, -115.08f, -109.25f, -0.50f, 2.90f, 104.55f, 72.49f, 2.21f, 37.60f, -118.15f
		};

	public static IEnumerator OnEvent(csText.Type nEventType) {
		// The city number is the event's offset from CITY_SEOUL, so the text types must list
		// cities in table order.
		int nType = (int) nEventType - ((int) csText.Type.CITY_SEOUL);
		
		if (!isOpened(nType)) {
			// Polls every half second until no earlier city card is on screen, so cards never
			// overlap.
			while (GameObject.Find("city(Clone)")) {
				yield return new WaitForSeconds(.5f);
			}
		
			setOpen(nType);
			// 기존 랭킹에 업적 점수를 더한다.
			csGame.my.Purchased += getScore(nType);
			csGame.setUserData();
			
			// The card goes one unit further along world z than the camera, not along the camera's
			// forward axis.
			Vector3 pos = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z + 1.0f);
	        GameObject obj = Create(nType, pos);
	        obj.transform.parent = Camera.main.transform; // 카메라에 붙여 움직이지 않도록 함
			obj.GetComponent<csCity>().bAnimation = true;
			GameObject.Destroy(obj, 5); // 5초후 삭제
		}
	}
	public static GameObject Create(int nType, Vector3 pos) {
		// Unopened cities get the empty card prefab.
		bool bOpend = isOpened(nType);
		
	    GameObject obj = (GameObject) GameObject.Instantiate(
				Resources.Load(bOpend ? "Achieve/city" : "Achieve/city_empty")
				, pos
	            , Quaternion.identity);
		obj.GetComponent<csCity>().nType = nType;

		return obj;
	}

    // 각도단위의 60분법(360.59) 을 도(360.98333...) 로 변환
    public static float cvt2Euler(float a60) {
        // Whole degrees are kept and the fraction is read as minutes, so 10.30 gives 10 + 30/60 =
        // 10.5, and -10.30 gives -10.5.
        float sign = a60 > 0 ? 1 : -1;
        float a = Mathf.Abs(a60);
        int nDegree = (int)a;
        float nMinute = (a - (float)nDegree) * 100 / 60;
        return ((float)nDegree + nMinute) * sign;
    }

    public static GameObject CreateOnEarth(int nType, Transform earth, float r) {
        Quaternion qt = earth.rotation;
        GameObject obj = (GameObject)(GameObject.Instantiate(
             Resources.Load("Achieve/Star 1")
             , earth.position
             , Quaternion.identity));

        obj.layer = 0;
        r *= 1.010f; // offset

        // The globe's rotation is cleared so the marker is placed in its unrotated frame;
        // restoring it below carries the now-parented marker along with the globe.
        earth.rotation = Quaternion.identity;

        obj.transform.localScale = new Vector3(earth.localScale.x * 0.1f, earth.localScale.y * 0.1f, earth.localScale.z * 0.1f);
        // Moving by the radius, enlarged by 1%, along -z sets the marker just above the surface
        // before it is rotated into place.
        obj.transform.Translate(0, 0, -r);

        obj.transform.parent = earth.transform;

        // Latitude tilts the marker about the right axis first; longitude with its fixed offset
        // then spins it about the down axis.
        obj.transform.RotateAround(earth.position, Vector3.right, cvt2Euler(Latitude[nType]));
        obj.transform.RotateAround(earth.position, Vector3.down, 108 + cvt2Euler(Longitude[nType])); // 인식하는 지구본 방향차이

        earth.rotation = qt;
        
        return obj;
    }
	public static Vector2 getCityAngle(int idCity) {
		// Gives the same angles CreateOnEarth uses: x is longitude with the 108 offset, y is
		// latitude.
		return new Vector2(108 + cvt2Euler(Longitude[idCity]), + cvt2Euler(Latitude[idCity]));
	}
    public static void setOpen(int nType) {
        // Achievement types must list the cities in the same order, starting at CITY_NAGOYA.
        csAchievement.Open(csAchievement.Type.CITY_NAGOYA + nType);
        // Each city owns one bit of the 64-bit status; cities 0 to 19 fit without wrapping.
        status |= 1L << (nType & 0x3f);
    }
	public static bool isOpened(int nType) {
        return (status & (1L << nType)) != 0;
    }
    	public static int getScore(int nType) {
		return CityStar[nType];
	}

    public static string getInfo(int nType) {
        // City texts hold the name on the first line and the description on the second.
        string[] buff = csText.get((csText.Type.CITY_SEOUL + nType)).Split('\n');
        return buff[1];
    }

    public override void Start() {
		string[] sz = csText.get((csText.Type.CITY_SEOUL + nType)).Split('\n');
		float size = transform.Find("Back").renderer.bounds.size.x;

        if (txtTitle)
            csButton.setScaledText(ref txtTitle, sz[0], size * 0.5f);
        if (txtInfo)
            csButton.setScaledText(ref txtInfo, sz[1], size * 0.8f);
		if (imgCity) {
			// Materials are numbered from 1, so city 0 uses c1.
			imgCity.GetComponent<MeshRenderer>().material = (Material) Resources.Load("Achieve/imgCity/Materials/c" + (nType + 1));
            // 왼쪽 상단에 별 출력
            if (CityStar[nType] > 1) {
                Vector3 pos = transform.Find("Star").position;
                // The prefab already has one star, so this adds count minus one stars 0.39 apart
                // to the right; a 3-star city gets extras at +0.39 and +0.78.
                for (int i = 1; i < CityStar[nType]; i++) {
                    GameObject obj = (GameObject)(GameObject.Instantiate(
                         Resources.Load("Achieve/Star")
                       , new Vector3(pos.x + 0.3907777f * i, pos.y, pos.z)
                       , Quaternion.identity));
                    obj.transform.parent = transform;
                }
            }
		}
		// OnEvent sets bAnimation right after Create returns; Start runs later, so it still sees
		// the flag.
		if(bAnimation) {
            animation.Play();
			audio.Play();
		}
    }
}
