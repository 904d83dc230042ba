/*
 * Shapes a required PolygonCollider2D into an eight-point outline from a height, two vertex widths
 * and an offset. Points are rebuilt only while not playing; in play mode the collider keeps the
 * points it already has. GetVerticesForCustomDirection returns the four consecutive points on the
 * side facing a direction.
 */
using UnityEngine;

namespace Unwilling.Isometric
{
	/// <summary>
	/// Isometric collider creates a hexagonal (actually octogonal) polygon collider2d
	/// that covers the width and lower half of the height of an isometric sprite. 
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(PolygonCollider2D))]
	public class IsometricCollider : MonoBehaviour
	{
		private PolygonCollider2D m_polyCol2D;
		[SerializeField]
		[Range(0.0f, 2f)]
		private float m_height = 0.25f;
		[SerializeField]
		[Range(0.0f, 2f)]
		private float m_innerVertPos = 0.15f;
		[SerializeField]
		[Range(0.0f, 2f)]
		private float m_outerVertPos = 0.3f;
		[SerializeField]
		private Vector2 m_offset = Vector2.zero;

		/// <summary>
		/// Reused buffer; 0-3 run left to right along the top, 4-7 right to left along the bottom.
		/// Defaults (h 0.25, inner 0.15, outer 0.3) give (-0.3,0.1), (-0.15,0.175), (0.15,0.175),
		/// (0.3,0.1), (0.3,-0.1), (0.15,-0.175), (-0.15,-0.175), (-0.3,-0.1).
		/// </summary>
		private Vector2[] vertices = new Vector2[8];

		public bool IsColliderEnabled
		{
			get
			{
				return m_polyCol2D.enabled;
			}
		}

		private void Awake()
		{
			m_polyCol2D = GetComponent<PolygonCollider2D>();
		}

		private void Update()
		{
			if (Application.isPlaying == false)
			{
				UpdateColliderVertices();
			}
		}

		public Vector2 GetColliderOffset()
		{
			return m_offset;
		}

		public Bounds GetColliderBounds()
		{
			return m_polyCol2D.bounds;
		}

		/// <summary>
		/// Reads the collider's current points, so it relies on them being the eight points in
		/// SetVerticesValues order; e.g. up-right gives points 1 to 4.
		/// </summary>
		public Vector2[] GetVerticesForCustomDirection(Vector2 dir)
		{
			if (dir.x > 0.0f)
			{
				if (dir.y > 0.0f) return new Vector2[4] { m_polyCol2D.points[1], m_polyCol2D.points[2], m_polyCol2D.points[3], m_polyCol2D.points[4] };
				else if (Mathf.Approximately(dir.y, 0.0f)) return new Vector2[4] { m_polyCol2D.points[2], m_polyCol2D.points[3], m_polyCol2D.points[4], m_polyCol2D.points[5] };
				else return new Vector2[4] { m_polyCol2D.points[3], m_polyCol2D.points[4], m_polyCol2D.points[5], m_polyCol2D.points[6] };
			}
			else if (Mathf.Approximately(dir.x, 0.0f))
			{
				if (dir.y > 0.0f) return new Vector2[4] { m_polyCol2D.points[0], m_polyCol2D.points[1], m_polyCol2D.points[2], m_polyCol2D.points[3] };
				else if (dir.y < 0.0f) return new Vector2[4] { m_polyCol2D.points[4], m_polyCol2D.points[5], m_polyCol2D.points[6], m_polyCol2D.points[7] };
			}
			else
			{
				if (dir.y > 0.0f) return new Vector2[4] { m_polyCol2D.points[7], m_polyCol2D.points[0], m_polyCol2D.points[1], m_polyCol2D.points[2] };
				else if (Mathf.Approximately(dir.y, 0.0f)) return new Vector2[4] { m_polyCol2D.points[6], m_polyCol2D.points[7], m_polyCol2D.points[0], m_polyCol2D.points[1] };
				else return new Vector2[4] { m_polyCol2D.points[5], m_polyCol2D.points[6], m_polyCol2D.points[7], m_polyCol2D.points[0] };
			}

			// Reached when x is about zero and y is exactly zero, such as a zero vector, so
			// callers can get null.
			return null;
		}

		//Modifies the points to fit the shape and offset it by a certain ammount
		private void UpdateColliderVertices()
		{
			CheckValidValues();
			SetVerticesValues();
			SetPolygonCollider2D(vertices);
		}

		private void CheckValidValues()
		{
			// The test is true only when m_innerVertPos is negative, which the Range attribute
			// blocks in the inspector but not from code.
			if ((m_innerVertPos * -0.5f + m_height) > m_height)
			{
                m_innerVertPos = 0;
			}
			else if (m_innerVertPos > m_outerVertPos)
			{
				m_innerVertPos = m_outerVertPos;
			}

			// True when outer exceeds twice the height; clamping to 2h puts the outer vertices at
			// y = 0, e.g. h 0.25 turns outer 0.6 into 0.5.
			if ((m_outerVertPos * -0.5f + m_height) < 0)
			{
				m_outerVertPos = (m_height * 2);
            }
			else if (m_outerVertPos <= 0.01f)
            {
				m_outerVertPos = 0.01f;
            }
        }

		private void SetVerticesValues()
		{
			vertices[0] = new Vector2(-m_outerVertPos, ((m_outerVertPos * -0.5f) + m_height));
			vertices[1] = new Vector2(-m_innerVertPos, ((m_innerVertPos * -0.5f) + m_height));
			vertices[2] = new Vector2(m_innerVertPos, ((m_innerVertPos * -0.5f) + m_height));
			vertices[3] = new Vector2(m_outerVertPos, ((m_outerVertPos * -0.5f) + m_height));
			vertices[4] = new Vector2(m_outerVertPos, ((m_outerVertPos * 0.5f) - m_height));
			vertices[5] = new Vector2(m_innerVertPos, ((m_innerVertPos * 0.5f) - m_height));
			vertices[6] = new Vector2(-m_innerVertPos, ((m_innerVertPos * 0.5f) - m_height));
			vertices[7] = new Vector2(-m_outerVertPos, ((m_outerVertPos * 0.5f) - m_height));
		}

		private void SetPolygonCollider2D(Vector2[] vertices)
		{
			// Forcing one path drops any extra paths before path 0 is replaced.
			m_polyCol2D.pathCount = 1;
			m_polyCol2D.SetPath(0, vertices);
			// The offset is set on the collider, not baked into the points, so the points stay
			// centred on the origin.
			m_polyCol2D.offset = m_offset;
		}
	}
}
