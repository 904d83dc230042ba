/*
 * Keeps an FMOD event emitter on a Bezier spline, at the point nearest the player, while the
 * player is inside this object's 2D trigger.
 */
using UnityEngine;
using BezierSolution;

public class AudioSpline : MonoBehaviour {
    [SerializeField]
    Transform FMODStudioEventEmitter;

    BezierSpline m_spline;
    PolygonCollider2D m_playerDetectorCollider;
    Transform m_playerTransform;
    // Use this for initialization
    void Start() {
        m_spline = GetComponentInChildren<BezierSpline>();
        m_playerDetectorCollider = GetComponent<PolygonCollider2D>();
    }

    // Update is called once per frame
    void Update() {
        // m_playerTransform is set only between a Player trigger enter and the matching exit.
        // Outside the trigger, the emitter stays at its last position.
        if (m_playerTransform != null) {
            // The nearest point is found with 100 as the search argument. The result is written as
            // the emitter's local position.
            FMODStudioEventEmitter.localPosition = m_spline.FindNearestPointTo(m_playerTransform.position, 100f);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag == "Player") {
            m_playerTransform = collision.GetComponent<Transform>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.tag == "Player") {
            m_playerTransform = null;
        }
    }
}
