/*
 * Builds a flat 5 by 5 grid of 10-unit square cells as this object's mesh on wake, then animates
 * it every frame. Each vertex's height becomes the sum of a sine over world x and a cosine over
 * world z, scaled by ampliMod. speedMod sets how fast the waves move, and xMulti and zMulti set
 * how tightly they repeat along each axis. Update relies on Awake having assigned the mesh to the
 * filter. Normals are recomputed each frame only while updateNormals is set.
 */
using UnityEngine;

public class WaterWaves : MonoBehaviour {

	Mesh mesh;
	MeshFilter filter;
	Vector3[] vertices;
	Transform myPos;

	public float ampliMod = 1.0f;
	public float speedMod = 1.0f;
	public float xMulti = 1.0f;
	public float zMulti = 1.0f;

	public bool updateNormals = true;

	void Awake () {
		filter = GetComponent<MeshFilter> ();
		myPos = transform;
		filter = GetComponent<MeshFilter> ();

		Mesh m = new Mesh();

		int width = 5;
		int cellSize = 10;
		int i = 0;
		int b = 0;

		// Each cell owns four vertices of its own, so 25 cells need 100 vertices and 150 triangle
		// indices. Neighbouring cells duplicate corner positions, but heights depend only on
		// position, so the duplicates move together.
		Vector3[] verts = new Vector3[width*width*4];
		Vector2[] uvs = new Vector2[width*width*4];
		int[] tris = new int[width*width*2*3];

		for (int x = 0; x < width; x++)
		{
			for (int z = 0; z < width; z++)
			{
				int v1 = i;
				int v2 = i+1;
				int v3 = i+2;
				int v4 = i+3;

				Vector3 vec1 = new Vector3(x*cellSize, 0, z*cellSize);
				Vector2 uv1 = new Vector2(0, 0);
				verts[v1] = vec1;
				uvs[v1] = uv1;

				Vector3 vec2 = new Vector3(x*cellSize, 0, z*cellSize+cellSize);
				Vector2 uv2 = new Vector2(0, 0);
				verts[v2] = vec2;
				uvs[v2] = uv2;

				Vector3 vec3 = new Vector3(x*cellSize+cellSize, 0, z*cellSize+cellSize);
				Vector2 uv3 = new Vector2(0, 0);
				verts[v3] = vec3;
				uvs[v3] = uv3;

				Vector3 vec4 = new Vector3(x*cellSize+cellSize, 0, z*cellSize);
				Vector2 uv4 = new Vector2(0, 0);
				verts[v4] = vec4;
				uvs[v4] = uv4;

				// Two triangles per cell, (v1, v2, v3) and (v1, v3, v4), split the square along
				// its v1 to v3 diagonal.
				tris[b] = v1;
				b += 1;

				tris[b] = v2;
				b += 1;

				tris[b] = v3;
				b += 1;

				tris[b] = v1;
				b += 1;

				tris[b] = v3;
				b += 1;

				tris[b] = v4;
				b += 1;

				// Advances past this cell's four vertices to the first vertex of the next cell.
				i = i+3+1;
			}
		}

		m.vertices = verts;
		m.uv = uvs;
		m.triangles = tris;

		m.RecalculateNormals ();

		//Assign the mesh object and update it.
		filter.mesh = m;
	}

	void Update () {
		Vector3 pos = myPos.position;
		
		//Assign the local vertices array into the vertices array of the Mesh.
		mesh = filter.mesh;
		vertices = mesh.vertices;
		
		//Loop through all vertices.
		for (var v = 0; v < vertices.Length; v++) {
			Vector3 vertice = vertices[v];
			// Adding the object's world position keeps the wave continuous across separately
			// placed tiles. The height ranges from -2*ampliMod to 2*ampliMod.
			float y1 = Mathf.Sin(speedMod * Time.time + (pos.x + vertice.x) * xMulti);
			float y2 = Mathf.Cos(speedMod * Time.time + (pos.z + vertice.z) * zMulti);
			float y = (y1 + y2) * ampliMod;
			vertices[v].y = y;
		}
				
		// mesh.vertices hands back a copy, so the edited heights only take effect once the array
		// is assigned back.
		mesh.vertices = vertices;
		
		if (updateNormals) {
			mesh.RecalculateNormals();	
		}
		
	}
}
