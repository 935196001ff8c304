using UnityEngine;

public class csSimpleRollingText : MonoBehaviour
{
	public csMsText	msText;
	public csText.Type	idRoll;
	public float fInterval = 5.0f;

	float	t;
	int		i;

	string[]	list;

	// Use this for initialization
	void Start ()
	{
		list = csText.get(idRoll).Split('/');
		// Starting at a random entry; t begins at 0, so the next entry is shown on the first
		// frame.
		i = Random.Range(0, list.Length);
	}
	
	// Update is called once per frame
	void Update ()
	{
		t -= Time.deltaTime;

		if (t <= 0) {
			t = fInterval;
			i++;
			msText.UpdateText(list[i % list.Length], 0.0f);
		}
	}
}
