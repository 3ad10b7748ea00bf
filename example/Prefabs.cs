using UnityEngine;

namespace Example
{
	/// <summary>
	/// The prefabs Resources.Load finds: a car for each VehicleInfo.Id and the tree of the terrains.
	/// </summary>
	public static class Prefabs
	{
		public const string Tree = "Nature/Tree";

		public static readonly string[] Cars = { "Beetle", "Buggy", "Pickup", "Rally", "Jeep", "Truck" };

		public static void Register()
		{
			for (int i = 0; i < Cars.Length; i++)
			{
				string name = Cars[i];
				EngineHost.RegisterPrefab("Vehicles/" + name + " 1", delegate { return Car(name); });
			}
			EngineHost.RegisterPrefab(Tree, BuildTree);
		}

		// Root: body, collider and driving parts (GameLogic names it by its index in the race); a renderer with
		// the paint, the chase camera (off until the player's car turns it on) and the compass arrow.
		static GameObject Car(string name)
		{
			GameObject car = new GameObject(name);
			car.AddComponent<Rigidbody>();
			BoxCollider box = car.AddComponent<BoxCollider>();
			box.center = new Vector3(0, 0.75f, 0);
			box.size = new Vector3(1.8f, 1.5f, 4);
			car.AddComponent<CarControl>();
			car.AddComponent<Powertrain>();

			GameObject body = Make.Obj("Body", car.transform);
			Make.Renderer(body, Make.Quad(2), "Mobile/Diffuse", "Mobile/Diffuse");
			body.AddComponent<TextureChanger>();

			Make.Off(Make.Obj("CarCamera", car.transform)).AddComponent<CarCamera>();
			Make.Obj("Arrow", car.transform, new Vector3(0, 2, 0));
			return car;
		}

		static GameObject BuildTree()
		{
			GameObject tree = new GameObject("Tree");
			MeshRenderer renderer = Make.Renderer(tree, Make.Quad(3), "Nature/Tree Soft Occlusion Bark", "Nature/Tree Soft Occlusion Leaves");
			renderer.sharedMaterials[1].SetFloat("_Cutoff", 0.3f);
			CapsuleCollider capsule = tree.AddComponent<CapsuleCollider>();
			capsule.radius = 0.4f;
			capsule.height = 3;
			capsule.center = new Vector3(0, 1.5f, 0);
			return tree;
		}
	}
}
