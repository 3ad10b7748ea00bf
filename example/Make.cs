using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Shorthands for what a scene file holds: objects, UI elements and their components.
	/// </summary>
	public static class Make
	{
		public static GameObject Obj(string name, Transform parent)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			return go;
		}

		public static GameObject Obj(string name, Transform parent, Vector3 position)
		{
			GameObject go = Obj(name, parent);
			go.transform.position = position;
			return go;
		}

		public static T Add<T>(string name, Transform parent) where T : Component
		{
			return Obj(name, parent).AddComponent<T>();
		}

		// A UI element: an object with a RectTransform.
		public static GameObject UI(string name, Transform parent)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			return go;
		}

		public static Image Image(string name, Transform parent)
		{
			return UI(name, parent).AddComponent<Image>();
		}

		public static Text Text(string name, Transform parent)
		{
			return UI(name, parent).AddComponent<Text>();
		}

		public static Text Text(string name, Transform parent, string text)
		{
			Text t = Text(name, parent);
			t.text = text;
			return t;
		}

		// A button: an Image and a Button, with a label child when one is named (a language key for fixed labels).
		public static Button Button(string name, Transform parent, string label = null)
		{
			GameObject go = UI(name, parent);
			go.AddComponent<Image>();
			Button button = go.AddComponent<Button>();
			if (label != null)
			{
				Text(label, go.transform, label);
			}
			return button;
		}

		public static Animator Animator(Component c)
		{
			return c.gameObject.AddComponent<Animator>();
		}

		public static T Off<T>(T c) where T : Component
		{
			c.gameObject.SetActive(false);
			return c;
		}

		public static GameObject Off(GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		// A mesh of one triangle pair, enough for bounds and batching.
		public static Mesh Quad(float size)
		{
			Mesh mesh = new Mesh();
			mesh.name = "Quad";
			float h = size * 0.5f;
			mesh.vertices = new Vector3[] { new Vector3(-h, 0, -h), new Vector3(h, 0, -h), new Vector3(-h, size, h), new Vector3(h, size, h) };
			mesh.SetTriangles(new int[] { 0, 2, 1, 2, 3, 1 }, 0);
			mesh.RecalculateBounds();
			return mesh;
		}

		public static MeshRenderer Renderer(GameObject go, Mesh mesh, params string[] shaders)
		{
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			Material[] materials = new Material[shaders.Length];
			for (int i = 0; i < shaders.Length; i++)
			{
				materials[i] = new Material(Shader.Find(shaders[i]));
			}
			renderer.sharedMaterials = materials;
			return renderer;
		}
	}
}
