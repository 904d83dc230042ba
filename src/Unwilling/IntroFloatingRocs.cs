/*
 * Makes an object bob forever with DOTween. Start draws a random duration and distance for each
 * axis from inspector ranges. StartMovement then starts an endless yoyo, either straight up or
 * diagonal with a matching z rotation. Each tween jumps to a random start time so copies drift out
 * of step.
 */
using DG.Tweening;
using UnityEngine;

public class IntroFloatingRocks : MonoBehaviour
{
	[SerializeField]
	private float m_minDistanceToFloat = .7f;
	[SerializeField]
	private float m_maxDistanceToFloat = 1.2f;
	[SerializeField]
	private float m_minSpeedToFloat = 5f;
	[SerializeField]
	private float m_maxSpeedToFloat = 12f;
	[SerializeField]
	private bool m_movesInDiagonal;
	[SerializeField]
	private float m_minDiagonalDistanceToFloat = .7f;
	[SerializeField]
	private float m_maxDiagonalDistanceToFloat = 1.2f;
	[SerializeField]
	private float m_minDiagonalSpeedToFloat = 5f;
	[SerializeField]
	private float m_maxDiagonalSpeedToFloat = 12f;
	[SerializeField]
	private float m_rotation = 1f;

	private Transform m_transform;
	private float m_randomStart;
	private float m_distanceToFloat;
	private float m_speedToFloat;
	private float m_diagonalDistanceToFloat;
	private float m_diagonalSpeedToFloat;

	private void Start()
	{
		m_transform = GetComponent<Transform>();
		// The "speed" values are used as tween durations in seconds, so a larger value means
		// slower motion, e.g. 12 takes 12 seconds per leg.
		m_speedToFloat = Random.Range(m_minSpeedToFloat, m_maxSpeedToFloat);
		m_distanceToFloat = Random.Range(m_minDistanceToFloat, m_maxDistanceToFloat);
		m_diagonalSpeedToFloat = Random.Range(m_minDiagonalSpeedToFloat, m_maxDiagonalSpeedToFloat);
		m_diagonalDistanceToFloat = Random.Range(m_minDiagonalDistanceToFloat, m_maxDiagonalDistanceToFloat);
		StartMovement();
	}

	private void StartMovement()
	{
		if (!m_movesInDiagonal)
		{
			// Rises by the drawn distance and back with eased ends, looping forever (-1). Goto
			// jumps to a random time in [0, duration] and plays from there.
			m_transform.DOMoveY(m_transform.position.y + m_distanceToFloat, m_speedToFloat).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).Goto(Random.Range(0f, m_speedToFloat), true);
		}
		else
		{
			// The x offset uses the diagonal distance, but the y offset reuses the vertical
			// distance; the leg lasts the diagonal duration.
			m_transform.DOMove(new Vector3(m_transform.position.x + m_diagonalDistanceToFloat, m_transform.position.y + m_distanceToFloat, m_transform.position.z), m_diagonalSpeedToFloat).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).Goto(Random.Range(0f, m_speedToFloat), true);
			// The rotation shares the move's duration and ease, so with m_rotation = 1 the object
			// tilts one degree and back in step with its motion.
			m_transform.DORotate(new Vector3(0f, 0f, m_transform.eulerAngles.z + m_rotation), m_diagonalSpeedToFloat).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).Goto(Random.Range(0f, m_speedToFloat), true);
		}
	}
}
