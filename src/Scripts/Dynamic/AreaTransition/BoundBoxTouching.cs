/*
 * While the player is outside, fades the player's silhouette by how far the player's collider is
 * from this object's polygon collider. It writes a 0–1 value into the player material's
 * _FadeSilhouette property, and sets it back to 0 when the player leaves the trigger.
 */
using UnityEngine;
using Unwilling.Character;
using Unwilling.Interior;
using Unwilling.Utils;

public class BoundBoxTouching : MonoBehaviour {

    [SerializeField]
    private float farDistance;
    private float currentDistance;
    private SpriteRenderer playerRenderer;
    private PolygonCollider2D myCollider;
    private Vector2 playerPoint;
    // Use this for initialization
    void Start () {
        myCollider = GetComponent<PolygonCollider2D>();
        playerRenderer = Singleton<PlayerController>.Instance.GetComponent<SpriteRenderer>();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnTriggerStay2D(Collider2D collision)
    {
       if(collision.tag == "Player" && collision.GetComponent<PlayerController>().CurrentInterior == InteriorManager.InteriorToTransition.EXTERIOR)
        {

            float opacity = playerRenderer.material.GetFloat("_FadeSilhouette");
            // Collider2D.Distance reports a negative distance when the shapes overlap, so the
            // absolute value is taken.
            float computedOpacity = RuleOfThree(farDistance, Mathf.Abs(myCollider.Distance(playerRenderer.GetComponent<PolygonCollider2D>()).distance));
            opacity = computedOpacity;
            playerRenderer.material.SetFloat("_FadeSilhouette",opacity);
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            float opacity = playerRenderer.material.GetFloat("_FadeSilhouette");
            opacity = 0;
            playerRenderer.material.SetFloat("_FadeSilhouette", opacity);
        }
    }

    /// <summary>
    /// Ratio of distance to farDistance, capped at 1: with farDistance 2, a distance of 0.5 gives
    /// 0.25 and a distance of 3 gives 1.
    /// </summary>
    private float RuleOfThree(float farDistance, float currentDistance)
    {
        if (currentDistance > farDistance) return 1;

        return currentDistance / farDistance;
    }
}
