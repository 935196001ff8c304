using UnityEngine;

/// <summary>
/// A row's pop-up part, shown while its row holds focus.
/// </summary>
public class csSimplePopup : MonoBehaviour
{
	public void Popup(bool bShow) {
		if (gameObject.activeSelf != bShow)
			gameObject.SetActive(bShow);
	}
}
