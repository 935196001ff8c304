/*
 * One line of a game record list. UpdateRecord fills in the date, side, result, opponent record
 * and name at once, and marks the row dirty. The next Update then sets the country flag and the
 * focus material. Focus is a static reference shared by all csRecord rows, and single and double
 * clicks go to the optional NotifyHandler delegates.
 */
using UnityEngine;

public class csRecord : csSimpleButton
{
	public Transform tBase;
	public Material matFocus, matUnFocus;
	
	public Transform tDate;
	public Transform tSide;
	public Transform tResult;
	public Transform tVSResult;
	
	public Transform tName;
	public Transform tLoc;
	
	public delegate void NotifyHandler(csRecord item);
	public NotifyHandler OnClickNotify = null;
	public NotifyHandler OnDblClickNotify = null;
	
	/// <summary>
	/// Shared by all records and kept apart from csRanker's focus, so one row in each list can be
	/// focused.
	/// </summary>
	public static csRecord Focused = null;
	public int RID;
	public int idRecord;
	string strLocation;
	[HideInInspector] public string strName;
	
	private bool bDirty = false;
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Update()
	{
		base.Update();
		
		if (bDirty)
		{
			// A missing flag texture destroys the flag object once; tLoc stays null after that.
			if (tLoc != null && !csRanker.SetNationFlag(tLoc, strLocation)) {
				Destroy(tLoc.gameObject);
				tLoc = null;
			}
			tBase.renderer.material = (Focused == this) ? matFocus : matUnFocus;
			
			bDirty = false;
		}
	}
	
	public void UpdateRecord(int idRecord, long UTCSecond, int nSide, int RID, int nResult, int nMove, string strVSRecord, string strName, string strLocation)
	{
		bDirty = true;
		this.RID = RID;
		this.idRecord = idRecord;
		this.strLocation = strLocation;
		
		System.DateTime dt0 = new System.DateTime(1970, 1, 1);
		// UTCSecond counts seconds from 1970-01-01. ToLocalTime treats the unspecified-kind date
		// as UTC, so 0 shows as midnight of that day in local time.
		System.DateTime dt = dt0.AddSeconds(UTCSecond).ToLocalTime();
		// Month and day are not zero-padded, so March 5 appears as "-3-5".
		string strTime = string.Format("{0:D}-{1:D}-{2:D} {3:00}:{4:00}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);
		
		setText(tDate, strTime);
		
		string[] sideList = csText.get(csText.Type.RL_SIDE).Split('/');
		// The localized side text is a '/'-separated list indexed by nSide.
		setText(tSide, sideList[nSide]);
		
		string[] resultList = csText.get(csText.Type.RL_RESULT).Split('/');
		// The result index is shifted by one, so nResult -1 takes entry 0. Entry 3 is the word
		// after the move count: nResult 0 with 42 moves gives entry 1, then "(42 ", then entry 3
		// and ")".
		setText(tResult, string.Format("{0:S}({1:D} {2:S})", resultList[nResult + 1], nMove, resultList[3]));
		
		setText(tVSResult, strVSRecord);
		
		if (strName == null || strName.Length == 0 || strName.CompareTo("Guest") == 0) {
			if (strLocation != null) strName = "From " + csLocale.Convert2ISOToLong(strLocation);
		}
		
		setText(tName, strName);
		this.strName = strName;
	}
	
	public void OnUnFocus()
	{
		bDirty = true;
	}
	
	public void OnFocus()
	{
		csRecord pOldFocus = Focused;
		Focused = this;
		
		if (pOldFocus) pOldFocus.OnUnFocus();
		
		bDirty = true;
	}
	
	override protected void OnDown()
	{
		base.OnDown();
		OnFocus();
	}
	
	override protected void OnClick()
	{
		if (OnClickNotify != null) OnClickNotify(this);
	}
	
	override protected void OnDblClick()
	{
		if (OnDblClickNotify != null) OnDblClickNotify(this);
	}
}
