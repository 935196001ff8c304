/// <summary>
/// A game to restore: the move log "id,row,col|..." and both clocks' left time in 1/16 s.
/// </summary>
public class BoardBackup
{
	public string	strLog;
	public int	LT1;
	public int	LT2;

	public BoardBackup(string strLog, int LT1, int LT2) {
		this.strLog = strLog;
		this.LT1 = LT1;
		this.LT2 = LT2;
	}
}
