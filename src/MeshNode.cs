/*
 * A value pair of a mesh and a prefab index, used by TreeSlice.
 */
using UnityEngine;

public struct MeshNode
{
	public int prefabIndex;
	public Mesh mesh;
}
