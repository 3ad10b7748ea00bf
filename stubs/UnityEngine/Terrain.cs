// Part of the stand-in for the Unity engine: Terrain, TerrainData (a height grid that interpolates heights and normals), trees and splats.
using System;

namespace UnityEngine
{
	public sealed class TerrainData : Object
	{
		int m_Resolution = 33;
		float[,] m_Heights = new float[33, 33];  // [z, x], 0..1
		Vector3 m_Size = new Vector3(1000, 600, 1000);

		public TreeInstance[] treeInstances = new TreeInstance[0];
		public TreePrototype[] treePrototypes = new TreePrototype[0];
		public SplatPrototype[] splatPrototypes = new SplatPrototype[0];

		public int heightmapResolution
		{
			get { return m_Resolution; }
			set { m_Resolution = value; m_Heights = new float[value, value]; }
		}
		public int heightmapWidth { get { return m_Resolution; } }
		public int heightmapHeight { get { return m_Resolution; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			float[,] h = new float[height, width];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) h[y, x] = m_Heights[yBase + y, xBase + x];
			return h;
		}

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			for (int y = 0; y < heights.GetLength(0); y++)
				for (int x = 0; x < heights.GetLength(1); x++) m_Heights[yBase + y, xBase + x] = heights[y, x];
		}

		float Sample(float x01, float y01)
		{
			int n = m_Resolution - 1;
			float fx = Mathf.Clamp01(x01) * n, fy = Mathf.Clamp01(y01) * n;
			int x0 = Math.Min((int)fx, n - 1), y0 = Math.Min((int)fy, n - 1);
			float tx = fx - x0, ty = fy - y0;
			float a = m_Heights[y0, x0] + (m_Heights[y0, x0 + 1] - m_Heights[y0, x0]) * tx;
			float b = m_Heights[y0 + 1, x0] + (m_Heights[y0 + 1, x0 + 1] - m_Heights[y0 + 1, x0]) * tx;
			return a + (b - a) * ty;
		}

		// Height in world units above the terrain's origin at the normalised position.
		public float GetInterpolatedHeight(float x, float y) { return Sample(x, y) * m_Size.y; }

		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			float e = 1f / (m_Resolution - 1);
			float dx = (GetInterpolatedHeight(x + e, y) - GetInterpolatedHeight(x - e, y)) / (2 * e * m_Size.x);
			float dz = (GetInterpolatedHeight(x, y + e) - GetInterpolatedHeight(x, y - e)) / (2 * e * m_Size.z);
			return new Vector3(-dx, 1, -dz).normalized;
		}
	}

	public struct TreeInstance
	{
		public Vector3 position;   // normalised 0..1 over the terrain
		public float widthScale, heightScale;
		public int prototypeIndex;
	}

	public sealed class TreePrototype
	{
		public GameObject prefab;
	}

	public sealed class SplatPrototype
	{
		public Texture2D texture;
		public Vector2 tileSize = new Vector2(15, 15);
		public Vector2 tileOffset;
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData;
		public int lightmapIndex = -1;
		public float heightmapPixelError = 5;
		public float basemapDistance = 1000;
		public bool castShadows = true;
		Terrain m_Left, m_Top, m_Right, m_Bottom;

		/// <summary>
		/// Nothing in this stub reads the stored neighbours, whereas Unity uses them so that level
		/// of detail matches along shared edges.
		/// </summary>
		public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom)
		{
			m_Left = left; m_Top = top; m_Right = right; m_Bottom = bottom;
		}
	}

	public sealed class TerrainCollider : Collider
	{
		public TerrainData terrainData;
	}
}
