/*
 * Runs in the editor to inspect a mesh. It copies the mesh's arrays into public fields and
 * outlines vertices with debug lines each frame. Context menu actions recolour vertices as
 * gradients, rebuild materials and mirror bind poses.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RazborMesha : MonoBehaviour {

	public Vector2[] uv;
	public Vector2[] uv1;
	public Vector3[] vert;
	public int[] tria;
	public Color[] colors;
	public Matrix4x4[] bp;
	public BoneWeight[] bw;
	public bool saveMesh;
	public string path;
	/// <summary>
	/// A value of -1, or any index outside vert, draws no highlight.
	/// </summary>
	public int HighlightIndex = -1;
	public float debugSize = 3;
	public Matrix4x4 debugM;
	public bool debugAll;

	[ContextMenu("start")]
	void StartRazbor()
	{
		Mesh mesh;
		var mf = GetComponent<MeshFilter>();
		// Prefers the MeshFilter mesh and falls back to the SkinnedMeshRenderer mesh.
		if(!mf)
		{
			var smr = GetComponent<SkinnedMeshRenderer> ();
			if (!smr)
				return;
			mesh = smr.sharedMesh;
		} else
			mesh = mf.sharedMesh;


		if (!mesh)
			return;
		uv = mesh.uv;
		vert = mesh.vertices;
		uv1 = mesh.uv2;
		tria = mesh.triangles;
		colors = mesh.colors;
		bp = mesh.bindposes;
		bw = mesh.boneWeights;
	}

	[ContextMenu("rad")]
	void RadianGradient()
	{
		Color startColor = Color.red;
		Color endColor = Color.blue;
		Mesh mesh  = gameObject.GetComponent<MeshFilter> ().sharedMesh;
		mesh.RecalculateBounds ();
		Vector3[] verticies = mesh.vertices;
		Color[] colors = new Color[verticies.Length];

		float maxMag;
		// Uses only the XY length from the centre to a bounds corner, so corners get the end
		// colour. With extents (3,4), maxMag is 5, and a vertex 3 units right of centre blends
		// 0.6.
		maxMag = ((Vector2)mesh.bounds.extents).magnitude;
		Vector3 center = mesh.bounds.center;

		for (int i = 0; i < colors.Length; i++)
		{
			//获取质心到顶点的长度
			float mag = ((Vector2)(verticies[i] - center)).magnitude / maxMag;
			//中心颜色到边缘颜色进行插值
			colors[i] = Color.Lerp(startColor, endColor, mag);
		}
		mesh.colors = colors;
	}

	[ContextMenu("line")]
	void LineGradient()
	{
		Color startColor = Color.red;
		Color endColor = Color.blue;
		Mesh mesh = gameObject.GetComponent<MeshFilter> ().sharedMesh;
		//为了获取整体宽度，需要重新计算包围盒
		mesh.RecalculateBounds ();
		Vector3[] verticies = mesh.vertices;
		Color[] colors = new Color[verticies.Length];
		float width;
		// Bounds were recalculated above so width covers every vertex. With min.x -2 and width 4,
		// a vertex at x 0 blends 0.5.
		width = mesh.bounds.size.x;
		float min = mesh.bounds.min.x;
		for (int i = 0; i < colors.Length; i++)
		{
			//当前坐标占总长度比值
			float blend = (verticies[i].x - min) / width;
			//颜色插值
			colors[i] = Color.Lerp(startColor, endColor, blend);
		}
		mesh.colors = colors;
	}

	void Update()
	{
		if (debugAll) {
			for (int i=0;i<vert.Length;i++)
			{
				drawVertex (i);
			}
		} else
			DrawDebug ();
	}

	void DrawDebug()
	{
		if (vert != null && vert.Length > 0 && HighlightIndex>=0 && HighlightIndex<vert.Length) {
			drawVertex (HighlightIndex);
		}

	}

	void drawVertex(int n)
	{
		// Places the marker using only X and Y scaled by lossyScale, so rotation and Z are
		// ignored. It then draws a diamond debugSize units across each way.
		var pos = transform.position + new Vector3 (transform.lossyScale.x*vert [n].x, transform.lossyScale.y*vert [n].y, 0);
		var top = pos + Vector3.up*debugSize;
		var left = pos + Vector3.right*debugSize;
		var bottom = pos + Vector3.down*debugSize;
		var right = pos + Vector3.left*debugSize;
		Debug.DrawLine (top,left,Color.red);
		Debug.DrawLine (left,bottom,Color.red);
		Debug.DrawLine (bottom,right,Color.red);
		Debug.DrawLine (right,top,Color.red);
	}

	[ContextMenu("fix mats")]
	public void FixMaterials()
	{
		var rend = GetComponent<Renderer>();
		var mats = rend.materials;
		for(int i=0;i<mats.Length;i++)
		{
			// The new material takes only _GradientColor and _Color from the old one. Every other
			// property starts from the shader defaults.
			var m = new Material(mats[i].shader);
			if(m.HasProperty("_GradientColor"))
			{
				m.SetTexture("_GradientColor",mats[i].GetTexture("_GradientColor"));
			}
			if(m.HasProperty("_Color"))
			{
				m.color = mats[i].color;
			}
			mats[i] = m;
		}
		rend.materials = mats;
	}
	[ContextMenu("matr")]
	void debM()
	{
		var smr = GetComponent<SkinnedMeshRenderer>();
		var mesh = smr.sharedMesh;
		// Scale(-1,1,1) is its own inverse. Right-multiplying each bind pose by it negates
		// mesh-space X first, and this edits the shared mesh in place.
		var scM = Matrix4x4.Scale(new Vector3(-1, 1, 1));
		var scale = scM.inverse;

		var bindPoses = mesh.bindposes;
		for (int i = 0; i < bindPoses.Length; i++)
			bindPoses[i] *= scale;
		mesh.bindposes = bindPoses;
	}

	void debugMatrix(Matrix4x4 m)
	{
		// Logs the matrix one row per line.
		Debug.Log(string.Format("{0} {1} {2} {3}\n{4} {5} {6} {7}\n{8} {9} {10} {11}\n{12} {13} {14} {15}",
			m.m00,m.m01,m.m02,m.m03,
			m.m10,m.m11,m.m12,m.m13,
			m.m20,m.m21,m.m22,m.m23,
			m.m30,m.m31,m.m32,m.m33));
	}
}
