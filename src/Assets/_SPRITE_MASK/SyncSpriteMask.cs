/*
 * Moves this object linearly to the destination's start-time position over 21 seconds. Every frame
 * it copies the renderer's current sprite into the sprite mask, so the mask follows the animation.
 */
using DG.Tweening;
using UnityEngine;

public class SyncSpriteMask : MonoBehaviour {

    private SpriteMask m_myMask;
    private SpriteRenderer m_myRenderer;

    [SerializeField] private Transform m_transformDestination;

	// Use this for initialization
	void Start () {
        m_myMask = GetComponent<SpriteMask>();
        m_myRenderer = GetComponent<SpriteRenderer>();

        transform.DOMove(m_transformDestination.position, 21, false).SetEase(Ease.Linear);
	}
	
	// Update is called once per frame
	void Update () {
        m_myMask.sprite = m_myRenderer.sprite;
    }
}
