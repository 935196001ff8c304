/*
 * One row of a ranking list. UpdateRank stores the data and marks the row dirty, and the next
 * Update redraws the texts, flag, focus material and popup. Focus is one static reference shared
 * by all rows: touching a row focuses it and marks the previous row dirty so it redraws unfocused.
 * Double-clicking, or a csButton click, opens level 7 with the row's player.
 */
using UnityEngine;

public class csRanker : csSimpleButton
{
	public Transform tRank;
	public Transform tRP;
	public Transform tVictory;
	public Transform tRecord;
	public Transform tName;
	public Transform tLoc;
	public Transform tLSR;
	
	public csSimplePopup popup;
	
	bool bDirty;
	[HideInInspector]public player one = null;
	int nRank;
	int nLSR;
	
	public Transform tBase;
	public Material matFocus, matUnFocus;
	/// <summary>
	/// Only one row is focused at a time across all csRanker instances.
	/// </summary>
	static private csRanker Focused = null ;
	
	public override void Update()
	{
		base.Update();
		
		if (bDirty)
		{
			bDirty = false;
			UpdateLine();
		}
	}
	
	private void UpdateLine()
	{
		if (one == null) return;
		
		// A rank or LSR of zero or below shows dashes instead of a number.
		setText(tRank, (nRank > 0) ? "" + nRank : "----");
		setText(tLSR, "(" + ((nLSR > 0) ? "" + nLSR : "---") + ")");
		setText(tRP, "" + one.RP);
		setText(tVictory, "" + one.Victory);
		setText(tRecord, csDlgRanking.getRecordString(one));
		
		// An empty name or "Guest" is replaced with the player's country name when LOC is set;
		// otherwise the name text is left untouched.
		if (one.Name == null || one.Name.Length == 0 || one.Name.CompareTo("Guest") == 0) {
			if (one.LOC != null) setText(tName, "From " + csLocale.Convert2ISOToLong(one.LOC));
		} else
			setText(tName, one.Name);
		
		if (tLoc != null && !SetNationFlag(tLoc, one.LOC)) {
			// With no flag texture the flag object is destroyed and nulled, so later redraws skip
			// it.
			Destroy(tLoc.gameObject);
			tLoc = null;
		}
		
		if (tBase) {
			tBase.renderer.material = (Focused == this) ? matFocus : matUnFocus;
			popup.Popup (Focused == this);
		}
	}
	
	public void OnUnFocus()
	{
		bDirty = true;
	}
	
	public void OnFocus()
	{
		csRanker pOldFocus = Focused;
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
	}
	
	override protected void OnDblClick()
	{
		csDlgRecordList.setNID(one);
		csGame.CallLevel(7, false);
	}
	
	public override void OnClick(csButton button)
	{
		OnDblClick();
	}
	
	/// <summary>
	/// Accepts only two-character codes and loads Resources "imgNations/" plus the lower-cased
	/// code. Load exceptions are ignored, and the method returns false whenever no texture is
	/// found.
	/// </summary>
	static public bool SetNationFlag(Transform t, string strLoc)
	{
		if (strLoc != null && strLoc.Length == 2) {
			Object tex = null;
			try {
				tex = (Object)Resources.Load("imgNations/" + strLoc.ToLower());
			} catch {
			}
			if (tex != null) {
				t.renderer.material.mainTexture = (Texture)tex;
				return true;
			}
		}
		return false;
	}
	
	public void UpdateRank(int nRank, int nLSR, player one)
	{
		this.nRank = nRank;
		this.nLSR = nLSR;
		this.one = one;
		bDirty = true;
	}
}
