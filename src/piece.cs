using UnityEngine;

/// <summary>
/// One disc on the board: its colour, cell (x is the row, y the column), the turn it was placed
/// and its scene object with the flip animation.
/// </summary>
public class piece
{
	public int	nType;
	public int	x;
	public int	y;
	public int	nLastMovedTurn;
	public GameObject	go;
	public csOthello	ani;
}
