using UnityEngine;

// Sits on a piece from frame to frame; its light can blink to point the piece out.
public class Selector : MonoBehaviour
{
	private const float BLINK_TIME = 0.5f;

	public GameObject lightObject = null;
	public Piece target = null;
	public bool isLightBlinking = false;
	private float blinkTimer = 0f;

	public void SetTarget(Piece piece)
	{
		target = piece;
		FollowTarget();
	}

	public void EnableLightBlink(bool blink)
	{
		isLightBlinking = blink;
		blinkTimer = 0f;
	}

	private void Update()
	{
		FollowTarget();
		if (isLightBlinking && lightObject != null)
		{
			blinkTimer += Time.deltaTime;
			if (blinkTimer >= BLINK_TIME)
			{
				blinkTimer = 0f;
				lightObject.SetActive(!lightObject.activeSelf);
			}
		}
	}

	private void FollowTarget()
	{
		if (target != null)
		{
			transform.position = target.transform.position;
		}
	}
}
