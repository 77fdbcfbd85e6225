/*
 * Each LateUpdate it rebuilds a 2D mesh of what is visible from tr. It casts rayCount + 1
 * Physics2D rays across fov degrees, starting at startAngle.z plus tr's z rotation and stepping
 * the angle downward. Each ray ends at the first collider in layermask. With a positive
 * startDistance it builds a ring strip that starts at that radius; otherwise it builds a fan from
 * the origin. The renderer follows the component's enabled state.
 */
using UnityEngine;

public class FieldOfView : MonoBehaviour
{
	public float fov = 90.0f;
	public float viewDistance = 5.0f;

	public int rayCount = 50;

	public LayerMask layermask;
	private Mesh mesh;

	public Transform tr;
	public float startDistance;
	public Vector3 startAngle;

	private MeshRenderer meshRenderer;

	private void Awake()
	{
		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
		meshRenderer = GetComponent<MeshRenderer>();
	}
    private void OnEnable()
    {
		meshRenderer.enabled = true;
    }
    private void OnDisable()
    {
		meshRenderer.enabled = false;
    }
    void LateUpdate()
	{
		if (tr == null)
		{
			return;
		}

		Vector3 view = Camera.main.WorldToViewportPoint(tr.position);

        // Skips rebuilding while tr is more than half a screen outside the view, so the mesh keeps
        // its last shape.
        if (view.x <= -0.5f || view.x >= 1.5 || view.y <= -0.5f || view.y >= 1.5f)
        {
			return;
        }

		if (startDistance > 0)
		{
			Vector3 origin = tr.position;
			float angle = startAngle.z + tr.rotation.eulerAngles.z;
			// For example, fov 90 and rayCount 50 step the angle by 1.8 degrees per ray.
			float angleInc = fov / rayCount;

			// Holds one inner and one outer vertex per ray. For rayCount 50, 104 vertices are
			// allocated and 102 are filled, and the last two stay at zero. There are 300 indices,
			// giving 100 triangles.
			Vector3[] vertices = new Vector3[(rayCount + 2) * 2];
			Vector2[] uv = new Vector2[vertices.Length];
			int[] triangles = new int[rayCount * 3 * 2];

			int vertexIndex = 0;
			int triangleIndex = 0;

			for (int i = 0; i <= rayCount; i++)
			{
				Vector3 vertex;
				vertex = origin + GetVectorFromAngle(angle) * startDistance;
				vertices[vertexIndex] = vertex;

				// First checks the inner segment. If it is blocked, the outer vertex collapses
				// onto the inner one, so that slice has no area.
				RaycastHit2D raycastHit2D = Physics2D.Raycast(origin, GetVectorFromAngle(angle), startDistance, layermask);
                if (raycastHit2D.collider == null)
                {
					// Casts the remaining length, viewDistance - startDistance, from the inner
					// vertex outward.
					raycastHit2D = Physics2D.Raycast(vertices[vertexIndex], GetVectorFromAngle(angle), viewDistance - startDistance, layermask);

					if (raycastHit2D.collider == null)
                    {
						vertex = vertices[vertexIndex] + GetVectorFromAngle(angle) * (viewDistance - startDistance);
					}
					else
                    {
						vertex = raycastHit2D.point;
					}
				}
				else
                {
					vertex = vertices[vertexIndex];
                }

				vertexIndex++;
				vertices[vertexIndex] = vertex;

				vertexIndex++;
				angle -= angleInc;
            }

            vertexIndex = 0;
            // Builds a triangle strip (0,1,2), (1,2,3) and so on, alternating inner and outer
            // vertices. The highest index used is 101 for rayCount 50, which is filled.
            while (triangleIndex < triangles.Length)
            {
                triangles[triangleIndex] = vertexIndex;
                triangles[triangleIndex + 1] = vertexIndex + 1;
                triangles[triangleIndex + 2] = vertexIndex + 2;

				triangleIndex += 3;
				vertexIndex++;
            }

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            // The huge bounds keep the mesh from being culled wherever it is drawn.
            mesh.bounds = new Bounds(origin, Vector3.one * 1000f);
        }
		else
        {
            Vector3 origin = tr.position;
            float angle = startAngle.z + tr.rotation.eulerAngles.z;
            float angleInc = fov / rayCount;

            // Vertex 0 is the origin, followed by one vertex per ray, so there are rayCount + 2
            // slots and rayCount triangles.
            Vector3[] vertices = new Vector3[rayCount + 2];
            Vector2[] uv = new Vector2[vertices.Length];
            int[] triangles = new int[rayCount * 3];

            vertices[0] = origin;

            int vertexIndex = 1;
            int triangleIndex = 0;

            for (int i = 0; i <= rayCount; i++)
            {

                Vector3 vertex;
                RaycastHit2D raycastHit2D = Physics2D.Raycast(origin, GetVectorFromAngle(angle), viewDistance, layermask);
                if (raycastHit2D.collider == null)
                {
                    // No hit
                    vertex = origin + GetVectorFromAngle(angle) * viewDistance;
                }
                else
                {
                    // Hit object
                    vertex = raycastHit2D.point;
                }

                vertices[vertexIndex] = vertex;

                // The first ray has no previous vertex. Each later ray closes a triangle of the
                // origin, the previous vertex and the current one.
                if (i > 0)
                {
                    triangles[triangleIndex + 0] = 0;
                    triangles[triangleIndex + 1] = vertexIndex - 1;
                    triangles[triangleIndex + 2] = vertexIndex;

                    triangleIndex += 3;
                }

                vertexIndex++;
                angle -= angleInc;
            }

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.bounds = new Bounds(origin, Vector3.one * 1000f);
        }

    }

    /// <summary>
    /// Angles follow the math convention: 0 points along +x and 90 along +y.
    /// </summary>
    private Vector3 GetVectorFromAngle(float angle)
    {
        float angleRad = angle * (Mathf.PI / 180f);
        return new Vector3(Mathf.Cos(angleRad), Mathf.Sin(angleRad));
    }
}
