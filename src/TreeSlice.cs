/*
 * A rect area with its tree matrices grouped by int key and its meshes.
 */
using UnityEngine;
using System.Collections.Generic;

public struct TreeSlice
{
	public Rect rc;
	public Dictionary<int, List<Matrix4x4>> trees;
	public MeshNode[] meshes;
}
