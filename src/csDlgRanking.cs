/*
 * Ranking dialog: sets the tab labels and title, shows the current quarter as the season with its
 * localised date range, and asks the game for the top 100 ranks. Rank data is cached in static
 * fields and refetched only after 300 seconds. OnAddRank stores the data and raises rankUpdated;
 * the next Update reads it scene by scene into the scroll view and the player's own row.
 */
using UnityEngine;
using System;
using System.Globalization;

public class csDlgRanking : csDialog {

    public GameObject pfRanker;
    public csMsText sf3Title, sfSeasonInfo;
    public Transform tSeason;

    public Transform[] tTabs;
    public csScrollView1 View;
    public csRanker my;

    static public int nMyRank = -1, nMyLSR = -1;

	static public csTextFile rankASP;
	static public bool rankUpdated;

	private int nCount;
	static private float tNextRefresh;
	private bool _init = true;

    public override void Start() {
		base.Start();

		int i = 0;
		// Labels are slash-separated and go to the tabs in order.
		string[] labels = csText.get(csText.Type.LADDER_TAG).Split('/');
		foreach(string label in labels) {
			setText(tTabs[i++], label);
		}
		sf3Title.UpdateText(csText.get(csText.Type.LADDER_RANKING), 0);
		my.UpdateRank(-1, -1, csGame.my);


		int nYear = DateTime.Now.Year;
		// Quarter of the year: August gives (7 / 3) + 1 = 3.
		int nSeason = ((DateTime.Now.Month - 1) / 3) + 1;
		setText(tSeason, string.Format(csText.get(csText.Type.LADDER_SEASONINFO), nYear, nSeason));

		// 랭커 리스트 가져오기
		if(csGame.theGame != null ) {
			csGame.theGame.ShowWait(true);
			
			// Cached data is reused until tNextRefresh passes; otherwise a new request calls
			// OnAddRank when it is answered.
			if(rankASP == null || tNextRefresh < Time.realtimeSinceStartup) {
				csGame.theGame.RequestRanking(0, 100, new csGame.OnParseASP(OnAddRank));
			}
			else {
				OnAddRank(rankASP);
			}
		}

		// For season 3 the range runs from July 1 to the last day of September.
		DateTime from = new DateTime(nYear, nSeason * 3 - 2, 1);
		DateTime to = new DateTime(nYear, nSeason * 3, DateTime.DaysInMonth(nYear, nSeason * 3));

		// If the locale's culture cannot be built, the dates are formatted with the current
		// culture.
		try {
			DateTimeFormatInfo dateFormat = DateTimeFormatInfo.GetInstance(new CultureInfo(csLocale.getCulture()));
			sfSeasonInfo.UpdateText("(" + from.ToString("yyyy MMM d", dateFormat) + "~" + to.ToString("yyyy MMM d", dateFormat) + ")", 0);
		} catch (Exception) {
			sfSeasonInfo.UpdateText("(" + from.ToString("yyyy MMM d") + "~" + to.ToString("yyyy MMM d") + ")", 0);
		}
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();

		// The static flag lets data that arrives while no dialog is open fill the next dialog that
		// updates.
		if (rankUpdated && rankASP != null) {
			rankUpdated = false;

			nCount = 0;
			while (AddRank(nCount++));

			my.UpdateRank(nMyRank, nMyLSR, csGame.my);
			csGame.theGame.ShowWait(false);
			View.SetDirty();
		}
	}

	void LateUpdate() {
		if(_init) {
			_init = false;
			// Shows the banner once, on the dialog's first LateUpdate.
			csGame.theGame.ShowBanner(true);
		}
	}

    void Clear(Transform parent) {
        int count = parent.childCount;
        while (count > 0)
            Destroy(parent.GetChild(--count).gameObject);
    }

	public void OnAddRank(csTextFile src) {
		// Only new data moves the refresh deadline, so replaying the cache does not extend it.
		if (src != rankASP)
			tNextRefresh = Time.realtimeSinceStartup + 300.0f;
		nCount = 0;
		rankUpdated = true;
		rankASP = src;
	}

	bool AddRank(int nIndex) {
		if (nIndex == 0) {
			// Scene 11 holds the player's own rank and a second value in its two arguments.
			if (rankASP.readScene(11)) {
				nMyRank = rankASP.getIntArg(0);
				nMyLSR = rankASP.getIntArg(1);
			}
		} else {
			Add(rankASP, nIndex);
		}

		return rankASP.readNextScene();
	}

	void Add(csTextFile src, int nIndex) {
		// Rows already in the view are reused by position; only missing rows are instantiated.
		GameObject obj = View.GetLineObject(nIndex - 1);
		if (obj == null)
			obj = (GameObject)GameObject.Instantiate(pfRanker);
		else
			obj.SetActive(true);

		if (obj != null) {
			csRanker ranker = obj.GetComponent<csRanker>();
			player p = new player();
			p.RP = src.getIntArg(1);
			p.Victory = src.getIntArg(2);
			p.RID = src.getIntArg(3);
			p.Win = src.getIntArg(4);
			p.Draw = src.getIntArg(5);
			p.Lose = src.getIntArg(6);
			// After the numeric arguments, the location (lowercased) and then the name are read as
			// the next two lines, so the order of these reads matters.
			p.LOC = src.readNextLine().ToLower();
			p.Name = src.readNextLine();

			// Argument 0 is the rank shown on the row; argument 7 is passed alongside it.
			ranker.UpdateRank(src.getIntArg(0), src.getIntArg(7), p);

			View.AddLine(obj.transform, 0.9f);
		}
	}

    static public string getRecordString(player p) {
        return string.Format(csText.get(csText.Type.RECORD_FORMAT), p.Win, p.Lose);
    }

	public override bool OnClick(int idButton, object param) {
        switch (idButton) {
        case 999:       // Return
			csGame.ReturnLevel();
            return true;
        }

        return false;
    }
}
