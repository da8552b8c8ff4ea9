using UnityEngine;
using System.Collections.Generic;

// The CPU player of one side: it chooses a piece and a target, then the swipe that flicks it.
public class AIManager : MonoBehaviour
{
	// Swipe lengths as shares of the screen's height.
	private const float SWIPE_MIN_LENGTH = 0.2f;
	private const float SWIPE_MAX_LENGTH = 0.35f;
	private const float SWIPE_MIN_TIME = 0.3f;
	private const float SWIPE_MAX_TIME = 1f;
	private const float PIECE_POINT_MIN = 0.2f;
	private const float PIECE_POINT_MAX = 0.6f;

	private List<Piece> ownPieces = new List<Piece>();
	private List<Piece> opponentPieces = new List<Piece>();
	private bool isPlayer1 = false;
	private Camera aiCamera = null;

	private Piece selectedPiece = null;
	private Piece targetPiece = null;
	private bool isPieceSelected = false;
	private bool swipeState = false;
	private bool swipeReady = false;
	private Vector3 swipeStart = Vector3.zero;
	private Vector3 swipeEnd = Vector3.zero;
	private float swipeSpeed = 0f;
	private float piecePoint = 0f;

	public void initAI(List<Piece> own, List<Piece> opponent, bool player1, Camera camera)
	{
		ownPieces = own;
		opponentPieces = opponent;
		isPlayer1 = player1;
		aiCamera = camera;
	}

	// Of its enabled pieces and the other side's usable ones, the pair that stand closest together.
	public void AIStartTurn()
	{
		AIEndTurn();
		float closest = float.MaxValue;
		foreach (Piece own in ownPieces)
		{
			foreach (Piece opponent in opponentPieces)
			{
				float distance = Vector3.Distance(own.transform.position, opponent.transform.position);
				if (own.isPieceEnabled() && opponent.isPieceEnabled() && opponent.isUsable && distance < closest)
				{
					closest = distance;
					selectedPiece = own;
					targetPiece = opponent;
				}
			}
		}
	}

	// A chosen piece that has left the game since is chosen again.
	public bool isThinkingDone()
	{
		if (selectedPiece != null && !selectedPiece.isPieceEnabled())
		{
			AIStartTurn();
		}
		return selectedPiece != null;
	}

	public Piece getSelectedPiece()
	{
		return selectedPiece;
	}

	public void doSelectPiece()
	{
		isPieceSelected = true;
	}

	public Piece getTargetPiece()
	{
		return targetPiece;
	}

	public bool isSwipeState()
	{
		return swipeState;
	}

	// Starts the swipe from the chosen piece's screen point, with a random length, speed and height.
	public void doSwipe(bool inverted)
	{
		swipeState = true;
		swipeStart = aiCamera.WorldToScreenPoint(selectedPiece.transform.position);
		swipeStart.z = 0;
		swipeEnd = GetRandomSwipeEndPosition(swipeStart, inverted);
		swipeSpeed = Random.Range(SWIPE_MIN_TIME, SWIPE_MAX_TIME);
		piecePoint = Random.Range(PIECE_POINT_MIN, PIECE_POINT_MAX);
		swipeReady = isPieceSelected;
	}

	public bool isSwipeReady()
	{
		return swipeReady;
	}

	public Vector3 getSwipeStart()
	{
		return swipeStart;
	}

	public Vector3 getSwipeEnd()
	{
		return swipeEnd;
	}

	public float getSwipeSpeed()
	{
		return swipeSpeed;
	}

	public float getPiecePoint()
	{
		return piecePoint;
	}

	public void AIEndTurn()
	{
		selectedPiece = null;
		targetPiece = null;
		isPieceSelected = false;
		swipeState = false;
		swipeReady = false;
	}

	public void ResetAI()
	{
		AIEndTurn();
		swipeStart = Vector3.zero;
		swipeEnd = Vector3.zero;
		swipeSpeed = 0f;
		piecePoint = 0f;
	}

	// A point above the start on the screen (below it when inverted), kept on the screen.
	public static Vector3 GetRandomSwipeEndPosition(Vector3 start, bool inverted)
	{
		float length = Random.Range(SWIPE_MIN_LENGTH, SWIPE_MAX_LENGTH) * Screen.height;
		float y = Mathf.Clamp(start.y + (inverted ? -length : length), 0, Screen.height);
		return new Vector3(start.x, y, 0);
	}
}
