/*
 * Turns a light transform continuously and stretches its local X scale with the angle, so the
 * beam's reach traces an ellipse. Each frame m_timer decreases by the frame time, the Z Euler
 * angle is set to timer times speed plus 90, and the X scale is the polar radius of an ellipse
 * with semi-axes 6 and 3 at that angle shifted by 90 degrees.
 */
using UnityEngine;

public class LighthouseLightMovement : MonoBehaviour
{
    [SerializeField]
    Transform m_lighthouseLight;

    float m_timer;

    [SerializeField] // Degrees per second of rotating
    float m_rotationSpeed = 360.0f;

    float mayorRadiusMinute = 6f;
    float minorRadiusMinute = 3f;

    // Update is called once per frame
    void Update()
    {
        if (gameObject.activeInHierarchy)
            UpdateNeedles();
    }

    /// <summary>
    /// Updates the functionality of the hands
    /// </summary>
    /// 
    void UpdateNeedles()
    {
        // m_timer only counts down, so the angle keeps decreasing and the light turns clockwise in
        // a standard 2D view.
        m_timer -= Time.deltaTime;
        //To make an ellipse we need the scale thing, like an eclipse.
        m_lighthouseLight.localEulerAngles = new Vector3(m_lighthouseLight.localEulerAngles.x, m_lighthouseLight.localEulerAngles.y, m_timer * m_rotationSpeed + 90);
        m_lighthouseLight.localScale = new Vector3(GetScaleFromRotation(m_timer * m_rotationSpeed, -90), m_lighthouseLight.localScale.y, m_lighthouseLight.localScale.z);
    }

    /// <summary>
    /// Maps a value from 0 to 59 onto 0 to 360 degrees in four 15-step segments of different spans,
    /// then negates it. Example: 10 gives 80, so it returns -80; 40 gives 260, so -260. Values
    /// outside 0 to 59 return 0.
    /// </summary>
    float GetRotationFrom(float angle)
    {
        float angleToUse = 0;

        //0-15  120  
        if (angle >= 0 && angle <= 15)
        {
            //15-120
            angleToUse = ( angle * 120 ) / 15;
        }
        if (angle >= 16 && angle <= 30)
        {
            //120-180
            angleToUse = ((angle - 15) * 60 ) / 15 + 120;
        }
        if (angle >= 31 && angle <=45)
        {
            //180-300
            angleToUse = ((angle - 30) * 120) / 15 + 180;
        }
        if(angle >= 46 && angle <= 59)
        {
            //300-360~0
            angleToUse = ((angle - 45) * 60) / 15 + 300;
        }
        return -angleToUse; 
    }

    float GetScaleFromRotation(float rotation, int deviation)
    {
        float rotationOfThis = rotation - deviation;
        float radians = rotationOfThis * (Mathf.PI / 180);
        // Radius equals a times b over the square root of (b cos θ) squared plus (a sin θ)
        // squared. Example: at timer 0 the rotation is 0, θ is 90 degrees and the scale is 18 / 6
        // = 3; at rotation -90, θ is 0 and the scale is 18 / 3 = 6.
        return (mayorRadiusMinute * minorRadiusMinute) / Mathf.Sqrt(Mathf.Pow(minorRadiusMinute * Mathf.Cos(radians),2) + Mathf.Pow(mayorRadiusMinute * Mathf.Sin(radians),2));
    }
}
