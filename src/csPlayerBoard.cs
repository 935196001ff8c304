/*
 * Fills a player panel with name, purchases, record, rank change, rating and win ratio. It redraws
 * one star per csGame.nStar and, under three stars, a burst star whose text counts down to the
 * next star. UpdateMyInfo sets up the panel, Update keeps the countdown current each frame, and a
 * coroutine downloads the player's photo once and keeps it on the player object.
 */
using UnityEngine;
using System.Collections;

public class csPlayerBoard : csMobileHelper
{
	public csMsText tName;
	public csMsText tPurchased;
	public csMsText tRecord;
	public csMsText txtRank;
	public csMsText txtRating;
	public csMsText txtRankDiff;
	public csMsText txtWinRatio;
	
	public Transform pfStar;
	public Transform pfStarBurst;
	public Transform tPhoto;
	public Transform[] Star = new Transform[3];
	
	public csMsText txtLeftTime;

	private player mPlayer;
	
	public void UpdateMyInfo(player p)
	{
		mPlayer = p;
		
		tName.UpdateText(p.Name, 0);
		tPurchased.UpdateText(p.Purchased == 0 ? string.Empty : "+" + p.Purchased, 0);
		tRecord.UpdateText(string.Format(csText.get(csText.Type.RECORD_FORMAT), p.Win, p.Lose), 0);
		txtRank.UpdateText(csGame.nRank.ToString(), 0);
		
		// A positive difference means the rank number went up, shown as a blue ▼. A negative one
		// means it went down, shown as a red ▲: last rank 10 and now 7 gives -3 and "▲3". The
		// change is hidden when there is no earlier rank or no games have been played.
		int ngRankDiff = csGame.nRank - csGame.nLastRank;
		if ((csGame.nLastRank == 0) || (p.Win + p.Draw + p.Lose == 0)) ngRankDiff = 0;
		if (ngRankDiff > 0) {
			txtRankDiff.SetColor(new Color(0.2f, 0.5f, 1));
			txtRankDiff.UpdateText("▼" + ngRankDiff, 0);
		}
		if (ngRankDiff < 0) {
			txtRankDiff.SetColor(Color.red);
			txtRankDiff.UpdateText("▲" + -ngRankDiff, 0);
		}
		if (ngRankDiff == 0) txtRankDiff.UpdateText(string.Empty, 0);
		
		txtRating.UpdateText(p.RP.ToString(), 0);
		// Integer percent with draws left out: 7 wins and 3 losses give 700/10 = 70%.
		if (p.Win + p.Lose > 0) txtWinRatio.UpdateText((p.Win * 100/(p.Win + p.Lose)) + "%", 0);
		
		for (int i = 0; i < Star.Length; i ++)
			if (Star[i]) Destroy(Star[i].gameObject);
		
		for (int i = 0; i < csGame.nStar; i ++) {
			Star[i] = (Transform)Instantiate(pfStar, Vector3.zero, Quaternion.identity);
			Star[i].transform.parent = transform;
			// Stars sit 0.97 units apart starting at x = -2.8, so slot 2 is at -0.86.
			Star[i].transform.localPosition = new Vector3(-2.8f + i * 0.97f, 0.55f, -0.2f);
			Star[i].transform.localRotation = Quaternion.identity;
		}
		if (csGame.nStar < 3) {
			Star[csGame.nStar] = (Transform)Instantiate(pfStarBurst, Vector3.zero, Quaternion.identity);
			Star[csGame.nStar].transform.parent = transform;
			Star[csGame.nStar].transform.localPosition = new Vector3(-2.8f + csGame.nStar * 0.97f, 0.55f, -0.2f);
			Star[csGame.nStar].transform.localRotation = Quaternion.identity;
			txtLeftTime = Star[csGame.nStar].GetComponent<csMsText>();
		}
		
		StartCoroutine(LoadPictureEnumerator(mPlayer));
	}
	
	public override void Update()
	{
		base.Update();
		// The cast comes before the division, so 125.7 seconds becomes 125 and shows as "02:05".
		if (txtLeftTime) txtLeftTime.UpdateText(string.Format("{0:00}:{1:00}",
			(int)csGame.fLeftTimeNextTurn / 60,
			(int)csGame.fLeftTimeNextTurn % 60), 0.0f);
	}
	
	private IEnumerator LoadPictureEnumerator(player p)
	{
		// Downloads only when no image is cached and a URL exists. A successful download is stored
		// on the player, so later panels reuse it.
		if (mPlayer.image == null && mPlayer.imgURL != null) {
			WWW www = new WWW(p.imgURL);
			yield return www;
			if (www.error == null) p.image = www.texture;
		}
		
		if (p.image != null) {
			tPhoto.renderer.material.mainTexture = p.image;
		}
	}
}
