/*
 * Renames this transform and every descendant, depth first: it replaces each occurrence of from
 * with to, or prefixes to when from is empty.
 */
using UnityEngine;

public class GameObject_Rename : MonoBehaviour {

	public string from = "";
	public string to = "";

	[ContextMenu("Rename")]
	public void rename()
	{
		rename (transform);
	}
	void rename(Transform t)
	{
		if (from != "")
			t.name = t.name.Replace (from, to);
		else
			t.name = to + t.name;
		foreach (Transform c in t)
		{
			rename (c);
		}
	}

}
