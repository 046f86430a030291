/*
 * Puts a mirrored copy of origMesh, made by MeshUnParser.MirrorMesh, into the MeshFilter.
 */
using UnityEngine;

public class InstanceMeshMirror : MonoBehaviour
{
	public Mesh origMesh;

	[ContextMenu("mirror")]
	void MirrorMeshTransform()
	{
		var filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			return;
		}
		// The first run saves the filter's current mesh as origMesh, so later runs mirror that
		// saved mesh again. The X scale is still negated on every run.
		if (origMesh == null)
			origMesh = filter.sharedMesh;
		if (origMesh == null)
		{
			return;
		}
		filter.sharedMesh = MeshUnParser.MirrorMesh(origMesh);

		Vector3 ls = transform.localScale;
		ls.x = -ls.x;
		transform.localScale = ls;
	}

	void Awake ()
	{
		// Awake only fills an empty filter and never replaces a mesh that is already assigned.
		if (origMesh != null)
		{
			var filter = GetComponent<MeshFilter>();
			if (filter != null && filter.sharedMesh == null)
			{
				filter.sharedMesh = MeshUnParser.MirrorMesh(origMesh);
			}
		}
	}



	public void MirrorMesh ()
	{
		if (origMesh == null)
			return;

		GetComponent<MeshFilter>().sharedMesh = MeshUnParser.MirrorMesh(origMesh);
	}
}
