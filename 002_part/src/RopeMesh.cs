/*
 * Builds a tube mesh around a chain of transforms and rebuilds it every LateUpdate. OnEnable adds
 * a MeshFilter and MeshRenderer if they are missing and sizes the vertex, normal, UV, tangent and
 * triangle arrays from ropePoints.Length and ropeSides. CreateMesh refills those arrays each
 * frame, because the arrays are sized only in OnEnable. Each point gets one ring of vertices in
 * the XZ plane of the first point's local space, with an extra seam vertex per ring so the texture
 * can wrap.
 */
using UnityEngine;

public class RopeMesh : MonoBehaviour {

	public int ropeSides = 8;
	public float ropeRadius = 0.05f;
	public Transform[] ropePoints;
	
	private Mesh mesh;
	private MeshFilter meshFilter;

	private Vector3[] verts;
	private Vector3[] normals;
	private Vector2[] uvs;
	private Vector4[] tangents;
	private int[] tris;
	
	void OnEnable()
	{
		if (mesh == null)
			mesh = new Mesh();
		
		meshFilter = GetComponent<MeshFilter>();
		if (!meshFilter)
		{
			meshFilter = (MeshFilter)gameObject.AddComponent<MeshFilter>();
		}
		
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		if (!renderer)
		{
			renderer = (MeshRenderer)gameObject.AddComponent<MeshRenderer>();
		}
		
		
		int numPoints = ropePoints.Length;
		int ropeSidePlusOne = ropeSides + 1;
		
		// For example, 3 points with 8 sides give 27 vertices.
		verts = new Vector3[numPoints * ropeSidePlusOne];
		normals = new Vector3[numPoints * ropeSidePlusOne];
		uvs = new Vector2[numPoints * ropeSidePlusOne];
		tangents = new Vector4[numPoints * ropeSidePlusOne];
		
		tris = new int[(numPoints - 1) * (ropeSidePlusOne) * 6];
		
		
		CreateMesh();
	}
	
	void LateUpdate()
	{
		CreateMesh();
	
	}
	
	[ContextMenu("Create Mesh")]
	void CreateMesh()
	{
		// With fewer than two points the mesh is left as it is; this also avoids dividing by zero
		// for the V step.
		if (ropePoints == null || ropePoints.Length < 2)
		{
			Debug.LogError("Rope requires 2 or more points");
			return;
		}
		
		int numPoints = ropePoints.Length;
		
		// For example, 8 sides gives a step of 45 degrees.
		float radianPerSide = 2 * Mathf.PI / ropeSides;
		Vector3 cVerts = Vector3.zero;
		Vector3 cPos = Vector3.zero;
		Vector4 cTangent = Vector4.zero;
		
		float texUCoordPerSide = (1.0f / (ropeSides));
		float texVCoordPerPoint = (1.0f / (numPoints - 1));
		Vector2 cUV = Vector2.zero;
		
		int ropeSidePlusOne = ropeSides + 1;
		
		for (int pointCount = 0; pointCount < numPoints; pointCount++)
		{
			for (int sides = 0; sides < ropeSidePlusOne; sides++)
			{
				
				int realSides = sides;
				// The last vertex reuses angle 0 to close the ring but keeps U equal to 1, so the
				// texture does not run backwards across the seam.
				if (sides == ropeSidePlusOne - 1)
				{
					realSides = 0;
				}
				
				// Points are expressed relative to the first point's transform, so the mesh
				// follows that transform.
				cPos = ropePoints[0].InverseTransformPoint(ropePoints[pointCount].position);
				
				//vertices
				cVerts.x = cPos.x + 
					ropeRadius * Mathf.Cos(radianPerSide * realSides);
				cVerts.z = cPos.z + 
					ropeRadius * Mathf.Sin(radianPerSide * realSides);
				cVerts.y = cPos.y;

				
				//UV pos
				cUV.x = sides * texUCoordPerSide;
				cUV.y = pointCount * texVCoordPerPoint;
				
				
				verts[pointCount * (ropeSidePlusOne) + sides] = cVerts;
				// Normals point radially outward from the ring centre.
				normals[pointCount * (ropeSidePlusOne) + sides] = (cVerts - cPos).normalized;
				
				// The tangent is the direction from the ring position one side back to the one a
				// side ahead, with w set to 1.
				cVerts.x = ropePoints[pointCount].position.x + ropeRadius * Mathf.Cos(radianPerSide * (realSides - 1));
				cVerts.z = ropePoints[pointCount].position.z + ropeRadius * Mathf.Sin(radianPerSide * (realSides - 1));
				cVerts.y = ropePoints[pointCount].position.y - ropePoints[0].position.y;
				
				
				cPos.x = ropePoints[pointCount].position.x + ropeRadius * Mathf.Cos(radianPerSide * (realSides + 1));
				cPos.z = ropePoints[pointCount].position.z + ropeRadius * Mathf.Sin(radianPerSide * (realSides + 1));
				cPos.y = ropePoints[pointCount].position.y - ropePoints[0].position.y;
				
				cVerts = (cPos - cVerts).normalized;
				
				
				cTangent.x = cVerts.x;
				cTangent.y = cVerts.y;
				cTangent.z = cVerts.z;
				cTangent.w = 1.0f;
				
				
				
				tangents[pointCount * (ropeSidePlusOne) + sides] = cTangent;
				
				uvs[pointCount * (ropeSidePlusOne) + sides] = cUV;
			}
			
			
			// Each side makes a quad of two triangles between the previous ring and this one; with
			// 8 sides, point 1, side 0 gives triangles (1,0,9) and (10,1,9).
			if (pointCount > 0)
			{
				for (int sides = 0; sides < ropeSides; sides++)
				{
					tris[(pointCount - 1) * (ropeSides * 6) + sides * 6] = (pointCount - 1) * (ropeSidePlusOne) + sides + 1; 
					tris[(pointCount - 1) * (ropeSides * 6) + sides * 6 + 1] = (pointCount - 1) * (ropeSidePlusOne) + sides; 
					tris[(pointCount - 1) * (ropeSides * 6) + sides * 6 + 2] = (pointCount) * (ropeSidePlusOne) + sides; 
					
					tris[(pointCount - 1) * (ropeSides * 6) + sides * 6 + 3] = (pointCount) * (ropeSidePlusOne) + sides + 1; 
					tris[(pointCount - 1) * (ropeSides * 6) + sides * 6 + 4] = (pointCount - 1) * (ropeSidePlusOne) + sides + 1; 
					tris[(pointCount - 1) * (ropeSides * 6) + sides * 6 + 5] = (pointCount) * (ropeSidePlusOne) + sides; 
				}
			}
			
		}
		
		// Clearing first drops the old triangles, so vertex arrays of a new size can be assigned.
		mesh.Clear();
		mesh.vertices = verts;
		mesh.normals = normals;
		mesh.tangents = tangents;
		mesh.uv = uvs;
		mesh.triangles = tris;
		
		meshFilter.sharedMesh = mesh;
	}
	
	void OnDrawGizmos()
	{
		if (mesh == null)
			return;
		
		// For each vertex, draws a 0.05-long red line for the normal and a green line for the
		// tangent.
		for (int i = 0; i < mesh.vertexCount; i++)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine (mesh.vertices[i], mesh.vertices[i] + mesh.normals[i] * 0.05f);
			Gizmos.color = Color.green;
			Vector3 tangent = mesh.tangents[i];
			Gizmos.DrawLine (mesh.vertices[i], mesh.vertices[i] + tangent * 0.05f); 
		}
	}
}
