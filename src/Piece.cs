using UnityEngine;

// A playing piece. It leaves the game when it falls below the board, and it is unusable while it lies.
public class Piece : MonoBehaviour
{
	private const float EXPLOSION_RADIUS = 5f;
	private const float EXPLOSION_SPEED = 12f;

	public bool isPlayer1 = true;
	public bool isUsable = true;

	private bool pieceEnabled = true;
	private Vector3 startPosition = Vector3.zero;
	private Quaternion startRotation = Quaternion.identity;
	private Rigidbody pieceBody = null;
	private Renderer pieceRenderer = null;
	private Material usableMaterial = null;

	// True while the piece lies on its side: its up axis leans more than 45 degrees.
	public bool isTouchingFloor
	{
		get { return Vector3.Dot(transform.up, Vector3.up) < 0.7071f; }
	}

	private void Awake()
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
		pieceBody = GetComponent<Rigidbody>();
		pieceRenderer = GetComponent<Renderer>();
	}

	public bool isPieceEnabled()
	{
		return pieceEnabled;
	}

	// Out of the game: not usable, stopped and hidden until the next match.
	public void DisablePiece()
	{
		pieceEnabled = false;
		isUsable = false;
		pieceBody.Sleep();
		gameObject.SetActive(false);
	}

	public void UpdateUsabilityMaterial()
	{
		Material death = GameManager.instance.materialPieceDeath;
		if (!isUsable && pieceRenderer.material != death)
		{
			usableMaterial = pieceRenderer.material;
			pieceRenderer.material = death;
		}
		else if (isUsable && pieceRenderer.material == death && usableMaterial != null)
		{
			pieceRenderer.material = usableMaterial;
		}
	}

	// Stands the piece upright where it lies.
	public void Pickup()
	{
		transform.position = new Vector3(transform.position.x, startPosition.y, transform.position.z);
		transform.rotation = startRotation;
		pieceBody.Sleep();
		isUsable = true;
	}

	public void RestartPiece()
	{
		transform.position = startPosition;
		transform.rotation = startRotation;
		pieceBody.Sleep();
		pieceEnabled = true;
		isUsable = true;
		gameObject.SetActive(true);
		setPieceVisibility(true);
	}

	public void setPieceVisibility(bool visible)
	{
		pieceRenderer.enabled = visible;
	}

	// Pushes every other piece in the radius away, harder the nearer it is.
	public void TriggerExplosion()
	{
		SoundManager.instance.PlaySfx(GameManager.instance.sfxExplosion);
		foreach (Piece piece in FindObjectsOfType(typeof(Piece)) as Piece[])
		{
			Vector3 away = piece.transform.position - transform.position;
			away.y = 0;
			float distance = away.magnitude;
			if (piece != this && piece.isPieceEnabled() && distance < EXPLOSION_RADIUS)
			{
				Vector3 impulse = away.normalized * (EXPLOSION_SPEED * (1 - distance / EXPLOSION_RADIUS) * piece.pieceBody.mass);
				piece.pieceBody.AddForceAtPosition(impulse, piece.transform.position, ForceMode.Impulse);
			}
		}
	}
}
