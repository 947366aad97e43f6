// Stand-in for iTweenPath (Pixelplacement iTween Visual Path Editor plug-in): a named list of world-space points, registered by name on Awake.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

	public void Awake()
	{
		paths[pathName.ToLower()] = this;
	}

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && paths.TryGetValue(requestedName.ToLower(), out path) && path)
			return path.nodes.ToArray();
		Debug.Log("No path with that name (" + requestedName + ") exists");
		return null;
	}
}
