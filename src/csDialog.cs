using UnityEngine;

/// <summary>
/// A message box built in code: texts[0] is the message and each further text a button named
/// "DlgButton0", "DlgButton1", ... Pressing button k sets nResult = k, closes the dialog and calls
/// handler.OnDlgReturn. With nWakeTimer > 0 a "{0:D}" in the message counts the seconds down and at
/// zero the dialog returns with nResult = -1; 0 or -1 waits for a button or for code to close it.
/// Screens that are dialogs themselves (csDlgRanking, csDlgRecordList) derive from it for uiRoot.
/// </summary>
public class csDialog : csMobileHelper
{
	public int	nDlgID;
	public int	nParam;
	public int	nResult = -1;
	public Transform	uiRoot;

	private csMobileHelper	handler;
	private TextMesh	tmMessage;
	private string	strMessage;
	private int	nWakeTimer;
	private float	tWake;
	private bool	bReturned;

	private const float BUTTON_GAP = 1.8f;

	public static GameObject Create(int id, string[] texts, csMobileHelper handler, Vector3 pos,
		Transform parent, Camera cam, bool bModal, int nWakeTimer)
	{
		GameObject go = new GameObject("Dialog");
		go.layer = 8;
		Camera c = cam ? cam : Camera.main;
		if (c)
			go.transform.rotation = c.transform.rotation;
		go.transform.position = pos;
		if (parent)
			go.transform.parent = parent;

		csDialog dlg = go.AddComponent<csDialog>();
		dlg.nDlgID = id;
		dlg.handler = handler;
		dlg.uiRoot = go.transform;
		dlg.strMessage = texts[0];
		dlg.nWakeTimer = nWakeTimer;
		dlg.tWake = Time.time + nWakeTimer;
		dlg.tmMessage = AddChild(go, "Message", new Vector3(0, 0.8f, 0)).AddComponent<TextMesh>();
		dlg.tmMessage.text = texts[0];

		for (int k = 0; k < texts.Length - 1; k++) {
			GameObject b = AddChild(go, "DlgButton" + k, new Vector3((k - (texts.Length - 2) * 0.5f) * BUTTON_GAP, -0.8f, -0.1f));
			b.AddComponent<TextMesh>().text = texts[k + 1];
			b.AddComponent<BoxCollider>().size = new Vector3(BUTTON_GAP * 0.9f, 0.6f, 0.1f);
			csButton btn = b.AddComponent<csButton>();
			btn.buttonID = k;
			btn.handler = dlg;
			btn.myCam = cam;
		}
		dlg.UpdateCountDown();
		return go;
	}

	static GameObject AddChild(GameObject parent, string strName, Vector3 localPos)
	{
		GameObject go = new GameObject(strName);
		go.layer = parent.layer;
		go.transform.parent = parent.transform;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localPosition = localPos;
		return go;
	}

	public override void Update()
	{
		base.Update();
		UpdateCountDown();
	}

	void UpdateCountDown()
	{
		if (nWakeTimer <= 0 || bReturned)
			return;
		int nLeft = Mathf.CeilToInt(tWake - Time.time);
		if (nLeft <= 0) {
			nResult = -1;
			Return();
		} else if (strMessage.Contains("{0:D}"))
			tmMessage.text = string.Format(strMessage, nLeft);
	}

	/// <summary>
	/// A dialog's own buttons return it; on a screen without a handler the click goes on to
	/// OnClick(int, object).
	/// </summary>
	public override void OnClick(csButton button)
	{
		if (handler == null) {
			OnClick(button.buttonID, button);
			return;
		}
		if (bReturned)
			return;
		nResult = button.buttonID;
		Return();
	}

	void Return()
	{
		bReturned = true;
		Destroy(gameObject);
		handler.OnDlgReturn(this);
	}
}
