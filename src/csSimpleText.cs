/*
 * Creates the UI/pfSimpleText prefab at a position, shows strMsg at once and returns its
 * component.
 */
using UnityEngine;

public class csSimpleText : csMobileHelper
{
	public csMsText	txt;
	
	static public csSimpleText Create(Vector3 position, string strMsg)
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("UI/pfSimpleText"), position, Quaternion.identity);
		csSimpleText	t = go.GetComponent<csSimpleText>();
		t.txt.UpdateText(strMsg, 0);
		return t;
	}
}
