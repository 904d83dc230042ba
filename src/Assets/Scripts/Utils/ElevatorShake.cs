/*
 * While toggled on, moves this object every frame to the player's position, raised on y by
 * m_characterOffset.
 */
using UnityEngine;
using Unwilling.Character;
using Unwilling.Utils;

public class ElevatorShake : MonoBehaviour
{
    private Transform m_elevatorTransform;

    private bool m_isShaking;

    [SerializeField]
    private float m_characterOffset;

    void Start()
    {
        m_elevatorTransform = GetComponent<Transform>();
    }

    void Update()
    {
        if (m_isShaking)
        {
            m_elevatorTransform.position = PlayerController.Instance.transform.position + new Vector3(0, m_characterOffset, 0);
        }
    }

    public void StartShaking()
    {
        // Each call flips the state, so a second call stops the following.
        m_isShaking = !m_isShaking;
    }
}
