using UnityEngine;

namespace Unwilling.Isometric
{
	/// <summary>
	/// Isometric Object calculates the z axis position for depths sorting
	/// according to the vertical position on the tile map
	/// </summary>
	[RequireComponent(typeof(SpriteRenderer))]
	[ExecuteInEditMode]
	public class IsometricStaticObject : MonoBehaviour
	{
		public float floorHeight;
		private readonly float m_tan30 = Mathf.Tan(36 * Mathf.Deg2Rad);
		private float m_spriteLowerBound;
		private float m_spriteHalfWidth;

		/// <summary>
		/// These are cached for the gizmo only; Start does not move the object.
		/// </summary>
		private void Start()
		{
			SpriteRenderer spriteRend = GetComponent<SpriteRenderer>();
			m_spriteLowerBound = spriteRend.bounds.size.y / 2;
			m_spriteHalfWidth = spriteRend.bounds.size.x / 2;
		}

		private void LateUpdate()
		{
			// Bounds and z are refreshed only outside play mode. At runtime the z set in the
			// editor stays fixed.
			if (Application.isPlaying == false)
			{
				SpriteRenderer spriteRend = GetComponent<SpriteRenderer>();
				m_spriteLowerBound = spriteRend.bounds.size.y / 2;
				m_spriteHalfWidth = spriteRend.bounds.size.x / 2;
				UpdateDepthPosition();
			}
		}

		//Draw the bounds on the editor, for debugging purposes
		private void OnDrawGizmos()
		{
			Vector3 bottom = new Vector3(transform.position.x, transform.position.y - m_spriteLowerBound + floorHeight, transform.position.z);
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(bottom + Vector3.left * m_spriteHalfWidth, bottom + Vector3.right * m_spriteHalfWidth);
		}

		//(sprite_botton_bound + WantedHeight) * tan(36)
		private void UpdateDepthPosition()
		{
			// This uses the same depth rule as the moving object: y 3, sprite height 1,
			// floorHeight 0.5 gives (3 - 0.5 + 0.5) * 0.7265 ≈ 2.18.
			transform.position = new Vector3(transform.position.x, transform.position.y, (transform.position.y - m_spriteLowerBound + floorHeight) * m_tan30);
		}
	}
}
