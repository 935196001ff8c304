/*
 * Implements the rules and a computer player for a stone-flipping game on an 8 by 8 board held in
 * the base class's board array. A move lands on the first empty cell past an unbroken run of enemy
 * stones; set places a stone and effect flips each enclosed run. doAI starts a worker thread that
 * lists the side's moves and runs a depth-limited alpha-beta search in AI, which plays and undoes
 * moves on the live board. The chosen cell and its score, a side's share from 0 to 1, go back
 * through the callback.
 */
using UnityEngine;
using System.Threading;
using System.Collections;


public class csRuleO : csRuleBase
{
	public const int	UT_BLACK	= 0;
	public const int	UT_WHITE	= 2048;

	int nMyType;
	bool bWhiteMove;
	OnAIResult cbResult;

	// initial pieces position.
	int[] d_pos = new int[] { 51, 2115, 2100, 68 };

	public csRuleO(csBoard go)
	{
		// Both bounds are 7, giving 64 cells; several methods also use MAXCOL as the row bound,
		// which holds only while the two are equal.
		MAXROW = MAXCOL = 7;
		board = new int[(MAXCOL + 1) * (MAXROW + 1)];
		this.go = go;
	}

	public override void reset()
	{
		base.reset();
		nTurn = 0;
	}
	public override int getPrePosition(int index)
	{
		return d_pos[index];
	}
	public override float getNormalScore(bool bWhiteCho)
	{
		int type = bWhiteCho ? UT_WHITE : UT_BLACK;
		// Black starts at 0.5 so equal counts never tie: with 30 stones each, white scores 30 and
		// black 30.5.
		float score =  bWhiteCho ? 0.0f : 0.5f;

		for ( int i = 0; i < board.Length; i++ )
			if ( board[i] == type )
				score += 1.0f;

		return score;
	}
	public override void set(int row, int col, int type)
	{
		base.set(row, col, type);
		// Flipping after placing makes set a full move; the AI search relies on this and undoes it
		// by copying the board back.
		effect(type, row, col);
	}

	/// check liberty.
	public override bool isCheckmated(bool bWhiteCho)
	{
		ArrayList moves = new ArrayList();
		// Returns false as soon as any piece in go.pcs, of either colour, has a move; bWhiteCho
		// does not filter the pieces.
		foreach ( piece pc in go.pcs )
		{
			findMove(pc.nType, pc.x, pc.y, moves);
			if (moves.Count > 0)
				return false;
		}

		return true;
	}
	public override bool isValidMove(int type, int row, int col)
	{
		ArrayList moves = findMove(type);
		foreach (Vector2 m in moves)
			if (m.x == row && m.y == col)
				return true;

		return false;
	}
	public override ArrayList findMove(int type)
	{
		ArrayList moves = new ArrayList();

		foreach (piece pc in go.pcs)
			if (pc.nType == type)
				findMove(type, pc.x, pc.y, moves);

		return moves;
	}
	public override bool isThereCaptureMove(bool bWhiteCho)
	{
		ArrayList moves = findMove(bWhiteCho ? UT_WHITE : UT_BLACK);
		return moves.Count > 0;
	}

	/// check legal position
	public int CountPost(bool bSide)
	{
		// Indices 0, 7, 56 and 63 are the four corner cells of the 64-cell array.
		int	[]arPos = new int[] { 0, 7, 56, 63 };
		int	type = bSide ? UT_WHITE : UT_BLACK;

		int	nCnt = 0;

		for (int i = 0; i < arPos.Length; i++)
			if (board[arPos[i]] == type)
				nCnt++;

		return nCnt;
	}

	///

	private bool addMove(ArrayList moves, int row, int col, int type)
	{
		// A cell of -1 counts as empty: it is recorded once and ends the scan. Otherwise the scan
		// goes on only over an enemy stone and stops at the mover's own.
		int t = get(row, col);
		if (t == -1)
		{
			// add to move.
			Vector2 pt = new Vector2(row, col);
			if (!moves.Contains(pt)) moves.Add(pt);
			return false;
		}
		return t != type;
	}

	private bool turnover(int row, int col, int type)
	{
		// An empty cell stops the run unwritten; an enemy stone is flipped and the run goes on;
		// the mover's own stone is rewritten unchanged and stops it.
		int t = get(row, col);
		if (t == -1)
			return false;
		base.set(row, col, type);
		return t != type;
	}

	private bool isEnemy(int row, int col, int type)
	{
		if (row < 0 || row > MAXCOL || col < 0 || col > MAXCOL)
			return false;
		int t = get(row, col);
		if (t < 0)
			return false;
		return t != type;
	}

	private bool isCapture(int row, int col, int dx, int dy, int type)
	{
		// Reports whether the mover's stone appears, stepping by (dx, dy), before an empty cell or
		// the edge.
		while (row >= 0 && row <= MAXCOL && col >= 0 && col <= MAXCOL)
		{
			int t = get(row, col);
			if (t == type)
				return true;
			else if (t < 0)
				return false;
			row += dx;
			col += dy;
		}
		return false;
	}

	private void findMove(int type, int row, int col, ArrayList moves)
	{
		int r, c;

		// left
		if (isEnemy(row, col - 1, type))
		{
			// Each direction is scanned only when the adjacent cell holds an enemy, starting two
			// cells out: mover at col 2, enemy at col 3, empty col 4 adds (row, 4).
			for (c = col - 2; c >= 0; c--)
				if (!addMove(moves, row, c, type))
					break ;
		}

		// rightward
		if (isEnemy(row, col + 1, type))
		{
			for (c = col + 2; c <= MAXCOL; c++)
				if (!addMove(moves, row, c, type))
					break ;
		}

		// down
		if (isEnemy(row + 1, col, type))
		{
			for (r = row + 2; r <= MAXCOL; r++)
				if (!addMove(moves, r, col, type))
					break;
		}

		// up
		if (isEnemy(row - 1, col, type))
		{
			for (r = row - 2; r >= 0; r--)
				if (!addMove(moves, r, col, type))
					break;
		}

		// up-left
		if (isEnemy(row - 1, col - 1, type))
		{
			for (r = row - 2, c = col - 2; r >= 0 && c >= 0; r--, c--)
				if (!addMove(moves, r, c, type))
					break;
		}

		// down-left
		if  (isEnemy(row + 1, col - 1, type))
		{
			for (r = row + 2, c = col - 2; r <= MAXCOL && c >= 0; r++, c--)
				if (!addMove(moves, r, c, type))
					break;
		}

		// up-right
		if (isEnemy(row - 1, col + 1, type))
		{
			for (r = row - 2, c = col + 2; r >= 0 && c <= MAXCOL; r--, c++)
				if (!addMove(moves, r, c, type))
					break;
		}

		// down-right
		if (isEnemy(row + 1, col + 1, type))
		{
			for (r = row + 2, c = col + 2; r <= MAXCOL && c <= MAXCOL; r++, c++)
				if (!addMove(moves, r, c, type))
					break;
		}

	}

	private void effect(int type, int row, int col)
	{
		int r, c;

		// left
		if (isEnemy(row, col - 1, type) && isCapture(row, col - 2, 0, -1, type))
		{
			for (c = col - 1; c >= 0; c--)
				if (!turnover(row, c, type))
					break;
		}

		// rightward
		if (isEnemy(row, col + 1, type) && isCapture(row, col + 2, 0, 1, type))
		{
			for (c = col + 1; c <= MAXCOL; c++)
				if (!turnover(row, c, type))
					break;
		}

		// down
		if (isEnemy(row + 1, col, type) && isCapture(row + 2, col, 1, 0, type))
		{
			for (r = row + 1; r <= MAXCOL; r++)
				if (!turnover(r, col, type))
					break;
		}

		// up
		if (isEnemy(row - 1, col, type) && isCapture(row - 2, col, -1, 0, type))
		{
			for (r = row - 1; r >= 0; r--)
				if (!turnover(r, col, type))
					break;
		}

		// up-left
		if (isEnemy(row - 1, col - 1, type) && isCapture(row - 2, col - 2, -1, -1, type))
		{
			for (r = row - 1, c = col - 1; r >= 0 && c >= 0; r--, c--)
				if (!turnover(r, c, type))
					break;
		}

		// down-left
		if  (isEnemy(row + 1, col - 1, type) && isCapture(row + 2, col - 2, 1, -1, type))
		{
			for (r = row + 1, c = col - 1; r <= MAXCOL && c >= 0; r++, c--)
				if (!turnover(r, c, type))
					break;
		}

		// up-right
		if (isEnemy(row - 1, col + 1, type) && isCapture(row - 2, col + 2, -1, 1, type))
		{
			for (r = row - 1, c = col + 1; r >= 0 && c <= MAXCOL; r--, c++)
				if (!turnover(r, c, type))
					break;
		}

		// down-right
		if (isEnemy(row + 1, col + 1, type) && isCapture(row + 2, col + 2, 1, 1, type))
		{
			for (r = row + 1, c = col + 1; r <= MAXCOL && c <= MAXCOL; r++, c++)
				if (!turnover(r, c, type))
					break;
		}

	}

	/// AI.
	public override void setAIparam(float k1, float k2, float k3, int depth)
	{
		this.k1 = k1;
		this.k2 = k2;
		// Maps k3 from 0..1 onto 250..1000, so 0.5 gives 625; as the base both sides start from in
		// evaluate, a larger value pulls scores toward 0.5.
		this.k3 = 250.0f + k3 * (1000.0f - 250.0f);
		AI_DEPTH = depth;
	}

	float k1 = 1.0f;
	float k2 = 2.0f;
	float k3 = 1000f;
	/// <summary>
	/// Per-cell weights indexed like the board array; before turn 50 each stone counts its weight
	/// times k2 plus 1.
	/// </summary>
	int[] permuTable = new int[]
	{99, -8,  8,  6,  6,  8, -8, 99,
	 -8,-24, -4, -3, -3, -4,-24, -8,
	  8, -4,  7,  4,  4,  7, -4,  8,
	  6, -3,  4,  0,  0,  4, -3,  6,
	  6, -3,  4,  0,  0,  4, -3,  6,
	  8, -4,  7,  4,  4,  7, -4,  8,
	 -8,-24, -4, -3, -3, -4,-24, -8,
	 99, -8,  8,  6,  6,  8, -8, 99
	};

	/// <summary>
	/// One scratch board and move list per depth, so AI_DEPTH must stay at most 9; leaves read the
	/// list one depth up, so it must be at least 1.
	/// </summary>
	int[][] _tmpboard = new int[10][];
	ArrayList[] _moves = new ArrayList[10];

	private float evaluate(int iw, int ib)
	{
		float ew = k3;
		float eb = k3;
		float stone = 1.0f;

		// turn over by number of stones.
		if (iw == 0 && ib == 0)
		{
			// when two players cannot move, who wins?
			ew = eb = 0;
			// With neither side able to move, the side with more stones takes the whole score and
			// ties go to black, so the ratio is 1 or 0.
			for (int i = 0; i < board.Length; i++)
			{
				if (board[i] == UT_WHITE)
					ew += 1.0f;
				else if (board[i] == UT_BLACK)
					eb += 1.0f;
			}

			if (ew > eb)
				eb = 0f;
			else
				ew = 0f;
		}
		else
		{

			// Before turn 55 each available move adds k1, rewarding mobility.
			if (nTurn < 55)
			{
				ew += iw * k1;
				eb += ib * k1;
			}

			for (int i = 0; i < board.Length; i++)
			{
				if (nTurn < 50)
					stone = permuTable[i] * k2 + 1.0f;

				if (board[i] == UT_WHITE)
					ew += stone;
				else if (board[i] == UT_BLACK)
					eb += stone;
			}
		}

		// Example: ew 700 and eb 300 give 0.7 when white is moving and 0.3 when black is.
		return bWhiteMove ? (ew / (ew + eb)) : (eb / (ew + eb));
	}

	private void findAIMove(int type, ArrayList moves)
	{
		int x = 0, y = 0;

		for (int i = 0; i < board.Length; i++)
		{
			if (board[i] == type)
				findMove(type, x, y, moves);

			// x runs across a row before y advances, so index i gives x = i % 8 and y = i / 8,
			// passed to findMove as row and col.
			if (++x > MAXROW)
			{
				x = 0;
				y++;
			}
		}
	}

	public override void doAI(int nType, OnAIResult cb)
	{
		// The worker thread reads these fields, so they are set before it starts.
		bWhiteMove = nType == UT_WHITE;
		nMyType = nType;
		cbResult = cb;

		// do it another thread.
		new Thread(_aithread).Start(this);
	}

	void _aithread(object param)
	{
		// The search writes and restores stones on the live board array while this thread runs,
		// and cbResult is called on this thread.
		csRuleO a = (csRuleO)param;

		// ai

		if (_moves[0] == null)
			_moves[0] = new ArrayList();
		else
			_moves[0].Clear();
		findAIMove(a.nMyType, _moves[0]);

		if (_moves[0].Count == 0)
		{
			// x of -1 reports that the side has no move.
			cbResult(new Vector3(-1, 0, 0));
			return ;
		}

		a.nextMove = (Vector2)_moves[0][0];

		if (_moves[0].Count > 1)
		{
			// A single move is returned without search; otherwise x becomes -1 until AI records a
			// root move, and z then takes the root score.
			nextMove.x = -1;
			nextMove.z = AI(a.nMyType, 0, -1f, 2.0f, true);
		}

		cbResult(a.nextMove);
	}

	Vector3 nextMove = new Vector3(-1f, 0f, 0.5f);

	float AI(int type, int nDepth, float a, float b, bool bFindMax)
	{
		if (_moves[nDepth] == null)
			_moves[nDepth] = new ArrayList();
		else
			_moves[nDepth].Clear();
		findAIMove(type, _moves[nDepth]);

		// the tail of leaf
		if (nDepth == AI_DEPTH)
		{
			// evaluate
			int iw, ib;

			// find game over
			if (type == UT_WHITE) {
				iw = _moves[nDepth].Count;
				// At a leaf, this depth's move count and the one above give each side's mobility.
				ib = _moves[nDepth - 1].Count;
			} else {
				iw = _moves[nDepth - 1].Count;
				ib = _moves[nDepth].Count;
			}
			return evaluate(iw, ib);
		}

		ArrayList moves = _moves[nDepth];
		if (moves.Count == 0)
		{
			// A side without moves passes to the opponent one depth deeper with the same window;
			// two passes in a row end the game and score by stone count.
			if (nDepth > 0 && _moves[nDepth - 1].Count == 0)
				return evaluate(0, 0);
			return AI(type == UT_WHITE ? UT_BLACK : UT_WHITE, nDepth + 1, a, b, bFindMax == false);
		}

		if (_tmpboard[nDepth] == null)
			_tmpboard[nDepth] = new int[(MAXCOL + 1) * (MAXROW + 1)];
		// Snapshot taken because set flips stones; each child is undone by copying it back.
		System.Array.Copy(board, _tmpboard[nDepth], board.Length);

		float value;
		float max = -1.0f;
		float min = 2.0f;

		foreach (Vector2 pt in moves)
		{
			// Raised during the child so evaluate sees the later game phase.
			nTurn ++;
			set((int)pt.x, (int)pt.y, type);
			value = AI(type == UT_WHITE ? UT_BLACK : UT_WHITE, nDepth + 1, a, b, bFindMax == false);
			System.Array.Copy(_tmpboard[nDepth], board, board.Length);
			nTurn --;

			if (bFindMax)
			{
				// Max nodes raise a and min nodes lower b; once b <= a the remaining moves are
				// skipped. Only depth 0 records nextMove.
				if (value > max)
				{
					max = value;
					if (nDepth == 0)
						nextMove = pt;
					if (a < value)
						a = value;
					if (b <= a)
						break;
				}
			}
			else
			{
				if (value < min)
				{
					min = value;
					if (nDepth == 0)
						nextMove = pt;
					if (b > value)
						b = value;
					if (b <= a)
						break;
				}
			}
		}

		return bFindMax ? max : min;
	}
}
