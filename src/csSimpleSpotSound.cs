/*
 * Plays one-shot sounds: Create, unless bEffect is off, instantiates a cached prefab on the UI
 * thread and sets its clip; each instance survives scene loads and destroys itself once its audio
 * stops.
 */
using UnityEngine;


public class csSimpleSpotSound : csMobileHelper
{
	static Object	pf = null;
	static public Object GetPrefab()
    {
        // Loaded once and kept in the static field.
        if (pf == null)
            pf = Resources.Load("Sound/pfSpotSound");
		return pf;
    }

	static public void Create(string strSound)
	{
		if (bEffect == false)
			return ;
		
		csGame.theGame.RunOnUIThread(() => {
			GameObject go = (GameObject)Instantiate(GetPrefab());
			go.audio.clip = (AudioClip)(Resources.Load("Sound/" + strSound));
		});
	}

	static public void Create(Vector3 position, AudioClip clip, float minRange = 10)
	{
		if (bEffect == false)
			return ;

		csGame.theGame.RunOnUIThread(() => {
			GameObject go = (GameObject)Instantiate(GetPrefab(), position, Quaternion.identity);
			go.audio.minDistance = minRange;
			go.audio.clip = clip;
		});
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	
	public override void Update()
	{
		if (!audio.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
