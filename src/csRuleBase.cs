/*
 * A base rule set holds a board as a flat int array, a turn counter and a stack of board snapshots
 * for undo. Its virtual methods return neutral defaults that subclasses override: no moves, no
 * check, score 1, and an AI that answers right away with a zero vector. set and get share one
 * indexing scheme, and push and pop save and restore the whole board.
 */
using UnityEngine;
using System.Collections;

public class csRuleBase : Object
{
	/// <summary>
	/// MAXROW and MAXCOL are the highest row and column indices, so a side holds one more cell than
	/// the value.
	/// </summary>
	public
		int MAXROW;
	public
		int MAXCOL;
	
	protected
		int[] board = null;
	protected
		csBoard go;
	public
		int nTurn = 0;
	
	public
		bool bVersion2Rule = false;
	public
		int nRuleVersion = 0;
	
	private System.Collections.Stack boardStack = new System.Collections.Stack();
	protected int AI_DEPTH = 3;
	
	public virtual void setAIparam( float k1, float k2, float k3, int depth ) {}
	
	public delegate void OnAIResult(Vector3 result);
	
	public virtual void reset() {
		nTurn = 0;
		// Clears every cell to -1 and drops all saved snapshots.
		for (int i = 0; i < board.Length; i++) board[i] = -1;
		boardStack.Clear();
	}
	
	/// <summary>
	/// dest.board must already exist and be at least as long as this board.
	/// </summary>
	public virtual void clone(csRuleBase dest) {
		dest.nTurn = nTurn;
		System.Array.Copy(board, dest.board, board.Length);
	}
	
	public virtual string getSideString(bool bWhiteCho) { return null; }
	public virtual int getPrePosition(int index) { return 0; }
	public virtual float getNormalScore(bool bWhiteCho) { return 1.0f; }

	/// <summary>
	/// Pushes a copy and leaves the live board in place; pop swaps the live board for the most
	/// recent copy and does nothing when the stack is empty.
	/// </summary>
	public int[] push() {
		int[] array = new int[(MAXCOL + 1) * (MAXROW + 1)];
		System.Array.Copy(board, array, board.Length);
		boardStack.Push(array);
		return array;
	}
	public void pop() { if (boardStack.Count > 0) board = (int[])boardStack.Pop(); }
	/// <summary>
	/// Column-major: with MAXROW 8, row 2 and column 3 map to 2 + 3*9 = 29.
	/// </summary>
	public virtual void set(int row, int col, int id) { board[row + col*(MAXROW + 1)] = id; }
	public int get(int row, int col) { return board[row + col*(MAXROW + 1)]; }
	
	public virtual string getPiecesString(bool bWhitCho) { return string.Empty; }
	public virtual bool isValidMove(int id, int row, int col) { return false; }
	public virtual bool isSuicideMove(int id, int row, int col) { return false; }
	public virtual ArrayList findMove(int id) { return null; }
	public virtual bool hasSuffientMaterial(bool bWhiteCho) { return true; }
	public virtual bool isCheckmated(bool bWhiteCho) { return false; }
	public virtual bool isNoArm(bool bWhiteCho) { return false; }
	public virtual bool isThereCaptureMove(bool bWhiteCho) { return false; }
	public virtual bool isThereAvailableMove(bool bWhiteCho) { return false; }
	public virtual bool isKingAttacked(bool bWhiteCho) { return false; }
	public virtual void getKingPosition(bool bWhiteCho, out int row, out int col)
	{
		// Reads piece id 31 when bWhiteCho is true and 15 otherwise from the csBoard.
		piece pt = go.get(bWhiteCho?31:15);
		
		row = pt.x;
		col = pt.y;
	}

	public virtual void doAI(int nType, OnAIResult cb)
	{
		// The callback runs at once with Vector3.zero, before doAI returns.
		cb(Vector3.zero);
	}
}
