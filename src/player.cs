/*
 * Holds one player's record: RID, RP, LC and Name come from the network, and the rest are stats.
 * LOC, imgURL and image are filled lazily from static caches in csGame, keyed by RID or by URL.
 * Their setters write into those caches, so other player objects with the same RID or URL can
 * reuse the values.
 */
using System;
using UnityEngine;

public class player
{
	public int RID;
	public string Name;
	public int RP;
	public int LC;
	
	//info
	public int Victory;
	public int Purchased;
	public int UsedStar;
	public int Win;
	public int Draw;
	public int Lose;
	public string UUID;

	//user info
	private string _LOC;
	public string LOC {
		get { 
			// Cached on the first read, so later changes to csGame.LOCs are not seen by this
			// object; the setter does not write to csGame.LOCs.
			if(_LOC == null && csGame.LOCs.ContainsKey(RID))
				_LOC = csGame.LOCs[RID]; 
			return _LOC;
		}
		set { _LOC = value; }
	}
	
	/// <summary>
	/// Uses integer division: RP ≤ 500 is novice; 501–1999 gives (20 − RP/100) gup, e.g. 1250 gives
	/// 8; 2000 and above gives (RP/100 − 19) dan, e.g. 2350 gives 4.
	/// </summary>
	public string Grade {
		get { if(RP <= 500)
				return csText.get(csText.Type.NOVICE);
			if(RP < 2000)
				return (20 - RP/100) + " " + csText.get(csText.Type.GUP);
			return (RP/100 - 19) + " " + csText.get(csText.Type.DAN);
		}
	}

	private string _imgURL;
	public string imgURL {
		get { 
			if(_imgURL == null && csGame.imgURLs.ContainsKey(RID))
				_imgURL = csGame.imgURLs[RID];
			return _imgURL; 
		}
		// The cache keeps the first URL stored for an RID; a later, different value only updates
		// this object.
		set { 
			if(!csGame.imgURLs.ContainsKey(RID))
				csGame.imgURLs[RID] = value;
			_imgURL = value;
		}
	}
	
	private Texture _image;
	public Texture image {
		get {
			if(_image == null && imgURL != null && csGame.imgCache.ContainsKey(imgURL))
				_image = csGame.imgCache[imgURL];
			return _image;
		}
		set {
			// Keyed by imgURL, so it must be set first; without a URL nothing is cached.
			if(imgURL != null && !csGame.imgCache.ContainsKey(imgURL))
				csGame.imgCache.Add(imgURL, value);
			_image = value;
		}
	}

	/// <summary>
	/// Reads RID, RP, LC and Name in that order, which must match the sender; the other fields are
	/// left untouched.
	/// </summary>
	public void Receive(csNetwork nt){
		RID = nt.ReadInt();
		RP = nt.ReadInt();
		LC = nt.ReadInt();
		Name = nt.ReadString();
	}
	
	/// <summary>
	/// RID and RP are not copied, so the new imgURL is cached under this object's own RID.
	/// </summary>
	public void Copy(player src){
		Name = src.Name;
		LOC = src.LOC;
		LC = src.LC;
		Victory = src.Victory;
		Purchased = src.Purchased;
		UsedStar = src.UsedStar;
		Win = src.Win;
		Draw = src.Draw;
		Lose = src.Lose;
		imgURL = src.imgURL;
		image = src.image;
	}
}
