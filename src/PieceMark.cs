using UnityEngine;

// Marks the child that carries a piece's mark, which GameManager hides with the piece.
public class PieceMark : MonoBehaviour
{
}
