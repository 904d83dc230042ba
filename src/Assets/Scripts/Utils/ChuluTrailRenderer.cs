/*
 * Leaves a trail by spawning a copy of the echo prefab at this object's position every
 * startTimeBtwSpawns seconds. Each copy fades its SpriteRenderer to transparent over 8 s and is
 * destroyed after 8 s.
 */
using UnityEngine;
using DG.Tweening;
public class ChuluTrailRenderer : MonoBehaviour
{

    private float timeBtwSpawns;
    public float startTimeBtwSpawns;

    public GameObject echo;

    private Transform m_transform;

    void Start()
    {
        m_transform = GetComponent<Transform>();
    }

    void Update()
    {
        if (timeBtwSpawns >= startTimeBtwSpawns)
        {

            timeBtwSpawns = 0;

            GameObject instance = Instantiate(echo, m_transform.position, Quaternion.identity);

            instance.GetComponent<SpriteRenderer>().DOFade(0, 8);
            Destroy(instance, 8);
        }
        else
        {
            timeBtwSpawns += Time.deltaTime;
        }

    }
}
