/// <summary>
/// Level indexes for Application.LoadLevel and csGame.CallLevel.
/// </summary>
public class csLevel
{
	public enum csLEVELS {
		OPTION_LEVEL = 4,
		RANK_LEVEL = 5,
		SELETBOARD_LEVEL = 7
	};
}
