// Part of the stand-in for the Unity engine: rendering, animation and effects as plain data holders (no GPU, no drawing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public struct BoneWeight
	{
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv1 = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];
		List<int[]> m_Indices = new List<int[]> { new int[0] };
		Bounds m_Bounds;

		public int vertexCount { get { return vertices.Length; } }
		public Bounds bounds { get { return m_Bounds; } }

		public int subMeshCount
		{
			get { return m_Indices.Count; }
			set { while (m_Indices.Count < value) m_Indices.Add(new int[0]); if (value < m_Indices.Count) m_Indices.RemoveRange(value, m_Indices.Count - value); }
		}

		public int[] GetTriangles(int submesh) { return (int[])m_Indices[submesh].Clone(); }
		public void SetTriangles(int[] triangles, int submesh) { m_Indices[submesh] = (int[])triangles.Clone(); }
		/// <summary>
		/// The topology argument is ignored and the indices are stored as triangles in this stub,
		/// unlike Unity, which records the topology for each submesh.
		/// </summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetTriangles(indices, submesh); }

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { m_Bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			m_Bounds = b;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		[NonSerialized] bool m_Instanced;
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public int lightmapIndex = -1;

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); m_Instanced = false; }
		}

		// This renderer's own copies of its materials, made on first use.
		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					for (int i = 0; i < m_Materials.Length; i++)
						if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
					m_Instanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = (Material[])value.Clone(); m_Instanced = false; }
		}
		public Material material
		{
			get { if (m_Materials.Length == 0) m_Materials = new Material[1]; return materials[0]; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Instanced = true; }
		}

		// World-space box of the mesh (or the position, without one).
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mf.sharedMesh.bounds;
				Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				Vector3 mn = local.min, mx = local.max;
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z)));
				return b;
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly HashSet<string> keywords = new HashSet<string>();

		/// <summary>
		/// Creates and caches a Shader for any name, so it never returns null in this stub, unlike
		/// Unity, which returns null when no such shader exists.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
		public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { keywords.Remove(keyword); }
	}

	public sealed class Material : Object
	{
		public Shader shader;
		Dictionary<string, object> m_Props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; name = source.name; m_Props = new Dictionary<string, object>(source.m_Props); }

		T Get<T>(string key, T fallback) { object v; return m_Props.TryGetValue(key, out v) ? (T)v : fallback; }

		/// <summary>
		/// _MainTex and _Color always count as present here, whatever the shader, unlike Unity,
		/// where the answer depends on the shader's properties.
		/// </summary>
		public bool HasProperty(string name) { return m_Props.ContainsKey(name) || name == "_MainTex" || name == "_Color"; }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST.offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { m_Props[name + "_ST.scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST.scale", Vector2.one); }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
	}

	public class Texture : Object { }

	public sealed class Texture2D : Texture
	{
		/// <summary>
		/// Width and height are ignored in this stub, while Unity's Texture2D keeps them as its
		/// size.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public sealed class Cubemap : Texture { }
	public sealed class Sprite : Object { }
	public sealed class Font : Object { }

	public sealed class Camera : Behaviour
	{
		// The first active, enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in EngineHost.ActiveSceneObjects(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}
	}

	public sealed class Animator : Behaviour
	{
		[NonSerialized] string m_LastTrigger, m_LastState;

		// What was last asked of it (for the host and tests).
		public string LastTrigger { get { return m_LastTrigger; } }
		public string LastState { get { return m_LastState; } }

		/// <summary>
		/// Only records the name in this stub; unlike in Unity's Animator, no state machine runs.
		/// </summary>
		public void SetTrigger(string name) { m_LastTrigger = name; }
		public void Play(string stateName) { m_LastState = stateName; }
		/// <summary>
		/// Layer and normalizedTime are ignored here.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { m_LastState = stateName; }
	}

	public sealed class AnimationState
	{
		public string name;
		public float time;
	}

	public sealed class Animation : Behaviour
	{
		[NonSerialized] Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get { AnimationState s; if (!m_States.TryGetValue(name, out s)) m_States[name] = s = new AnimationState { name = name }; return s; }
		}
	}

	public sealed class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float emissionRate = 10f;
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar;
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
	}

	public static class RenderSettings
	{
		static Material m_Skybox = new Material(Shader.Find("Skybox/Procedural"));
		public static Material skybox { get { return m_Skybox; } set { m_Skybox = value; } }
	}

	public static class LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Terrain", "WaterTrigger" };
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers, layerName); }
	}
}
