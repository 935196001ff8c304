/*
 * Plays one board piece's animation (a flip either way, or a popup) in a chain shared by every
 * piece. ResetAnimation clears the shared key range, SetAnimationKey gives each piece a key and
 * widens the range, and StartAnimation releases the chain from the lowest key. Each Update plays
 * the piece once the shared key reaches its own key, and every OnFliped call moves the shared key
 * forward by one.
 */
using UnityEngine;

public class csOthello : csMobileHelper 
{
	public enum ACTION_TYPE
	{
		WHITE2BLACK,
		BLACK2WHITE,
		ENLARGE
	}
	
	static int nAnimationKey = 0;
	static int nStartKey = 0;
	static int nEndKey = 0;
	int nMyKey = -1;
	
	public AudioClip sndFlip;
	
	public static void ResetAnimation()
	{
		nEndKey = 0;
		// Setting the start key to MaxValue lets the first real key lower it. An animation key of
		// -1 holds every piece until StartAnimation runs.
		nStartKey = int.MaxValue;
		nAnimationKey = -1;
	}
	
	public static void StartAnimation()
	{
		nAnimationKey = nStartKey;
	}
	
	public void OnFliped()
	{
		if (sndFlip) PlayOneShot(sndFlip);
		nAnimationKey ++;
	}
	
	/// <summary>
	/// With no key given, the piece joins the current end key and plays with the last group.
	/// </summary>
	public void SetAnimationKey(int nKey = -1, ACTION_TYPE nType = ACTION_TYPE.ENLARGE)
	{
		if (nKey == -1)
		{
			nMyKey = nEndKey;
		}
		else
		{
			nMyKey = nKey;
			
			if (nKey > nEndKey) nEndKey = nKey;
			if (nKey < nStartKey) nStartKey = nKey;
		}
		
		switch (nType)
		{
		case ACTION_TYPE.WHITE2BLACK:
			LoadAnimation("Jumping Flip");
			break;
		case ACTION_TYPE.BLACK2WHITE:
			LoadAnimation("Jumping Flip", false);
			break;
		case ACTION_TYPE.ENLARGE:
			LoadAnimation("dialogPopup");
			break;
		}
	}

	
	void LoadAnimation(string strAnimation, bool bForward = true)
	{
		AnimationState aniState = animation[strAnimation];
		if (bForward)
		{
			aniState.speed = 1.0f;
			aniState.time = 0;
		}
		else
		{
			// Plays the same clip backwards, starting from its end, so one clip covers both flip
			// directions.
			aniState.speed = -1.0f;
			aniState.time = aniState.length;
		}
		
		animation.clip = animation.GetClip(strAnimation);
	}
	
	public override void Update()
	{
		if (nMyKey >= 0)
		{
			// Fires only once: clearing nMyKey stops this piece from checking again until it gets
			// a new key.
			if (nAnimationKey >= nMyKey) {
				nMyKey = -1;
				animation.Play();
			}
		}
	}
}
