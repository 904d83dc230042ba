using UnityEngine;

namespace Unwilling.Isometric
{
	/// <summary>
	/// Isometric Object calculates the z axis position for depths sorting
	/// according to the vertical position on the tile map
	/// </summary>
	[RequireComponent(typeof(SpriteRenderer))]
	[ExecuteInEditMode]
	public class IsometricMovingObject : MonoBehaviour
	{
		public float floorHeight;
		/// <summary>
		/// This holds tan(36°), about 0.7265.
		/// </summary>
		private readonly float m_tan30 = Mathf.Tan(36 * Mathf.Deg2Rad);
		private Transform m_trans;
		private float m_spriteLowerBound;
		private float m_spriteHalfWidth;

		private void Awake()
		{
			m_trans = transform;
			// Bounds are read once, so later changes to the sprite size are not picked up.
			m_spriteLowerBound = GetComponent<SpriteRenderer>().bounds.size.y / 2;
			m_spriteHalfWidth = GetComponent<SpriteRenderer>().bounds.size.x / 2;
		}

		private void LateUpdate()
		{
			UpdateDepthPosition();
		}

		//Draw the bounds on the editor, for debugging purposes
		private void OnDrawGizmos()
		{
			Vector3 bottom = new Vector3(m_trans.position.x, m_trans.position.y - m_spriteLowerBound + floorHeight, m_trans.position.z);
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(bottom + Vector3.left * m_spriteHalfWidth, bottom + Vector3.right * m_spriteHalfWidth);
		}

		//(sprite_botton_bound + WantedHeight) * tan(36)
		private void UpdateDepthPosition()
		{
			// z is the y of the sprite's bottom edge plus floorHeight, scaled by tan 36°. E.g. y
			// 2, sprite height 2, floorHeight 0 gives (2 - 1 + 0) * 0.7265 = 0.7265.
			m_trans.position = new Vector3(m_trans.position.x, m_trans.position.y, (m_trans.position.y - m_spriteLowerBound + floorHeight) * m_tan30);
		}
	}
}
