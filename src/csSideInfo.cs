using UnityEngine;
using System.Collections;

public class csSideInfo : csMobileHelper
{

	public csButton btnDisplay;
	public csBoard	Board;
	public bool		bWhiteCho;
	public Transform tLoc, tProfile;
	public csMsText strInfo;
	public csMsText strNation;
	public TextMesh	ChessScore;
	public bool		bDirty = true;

	string	strName;
	float	score;
	player	mPlayer;

	public static player GetMainPlayer()
	{
		if (csBoard.theBoard != null && csBoard.theBoard.IsReplay())
			return csDlgRecordList.NPlayer;
		return csGame.my;
	}

	public override void Start()
	{
		base.Start();

		if (Application.loadedLevel == (int)csGame.Game.Ingame)
		{
			// flip it 
			if (csBoard.p1.RID != GetMainPlayer().RID)
				transform.RotateAround(transform.position, Vector3.up, 180.0F);

			UpdateName(bWhiteCho ? csBoard.p1 : csBoard.p2);

			StartCoroutine(LoadPictureEnumerator(mPlayer));
		}
	}

	IEnumerator LoadPictureEnumerator(player p)
	{
		// For RID values from 50 to 99 in play, an 80% chance swaps in a random stock picture in
		// place of the stored URL.
		if (Application.loadedLevel == (int)csGame.Game.Ingame && 
			p.RID >= 50 && p.RID < 100 && Random.Range(0, 100) < 80)
		{
			int	i = Random.Range(1, 1033);
			p.imgURL = "http://www.pictures.example/ms4/" + i + ".jpg";
		}

		if (p.image == null && p.imgURL != null) {
			// Load the pic and bind it to the plane
			WWW www = new WWW(p.imgURL);

			// Wait for download to complete
			yield return www;

			// On a failed download the image stays null, and a later call will try again.
			if (www.error == null)
				p.image = www.texture;
		}

		if (p.image != null)
		{
			// Only a picture that has loaded is applied, so the current texture stays when none
			// arrived.
			tProfile.renderer.material.mainTexture = p.image;
		}
	}


	public void Set(player p)
	{
		if (strInfo != null)
			strInfo.UpdateText(Application.loadedLevel == (int)csGame.Game.Ingame ? 
				ShortName(p.Name, 16) : p.Name, 0.0f);
		if (strNation != null && p.LOC != null)
			strNation.UpdateText(csLocale.Convert2ISOToLong(p.LOC), 0.0f);
		// setup flag
		csRanker.SetNationFlag(tLoc, p.LOC);

		// load the pic url
		StartCoroutine(LoadPictureEnumerator(p));
	}

	public void UpdateName(player p)
	{
		mPlayer = p;
		strName = p.Grade  + " " + ShortName(p.Name, 10);

		if (tLoc != null)
			if (csRanker.SetNationFlag(tLoc, p.LOC) == false)
			{
				Destroy(tLoc.gameObject);
				tLoc = null;
			}
	}

	#region csButton delegate

	public override void OnClick(csButton button)
	{
		bDirty = true;
	}

	#endregion

	float lastScore = -1f;
	public override void Update ()
	{
		if (Application.loadedLevel != (int)csGame.Game.Ingame)
			return;		// in case of 3d view or other.

		// update score
		score = Board.getScore(bWhiteCho);
		// The text is rebuilt only when toggled or when the score changes, not every frame.
		if (bDirty || score != lastScore)
		{
			bDirty = false;
			lastScore = score;
			string	str = btnDisplay.bToggle ? score.ToString() : strName;
			btnDisplay.setText(str);
		}
	}

	public static string ShortName(string org, int nMax)
	{
		// Names of up to nMax characters come back unchanged; longer ones are cut to the first word,
		// then to nMax characters.
		if (org == null || org.Length <= nMax)
			return org;
		org = org.Trim().Split(' ')[0];		// technical issue - if too long name shows, then it causes duplication of text in csMsText.
		return org.Substring(0, Mathf.Min(org.Length, nMax));
	}

}
