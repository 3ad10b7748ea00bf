using UnityEngine;

namespace Example
{
	/// <summary>
	/// The reference terrain of a race scene: 500 x 500 m of gentle hills with a few trees, at the origin. The
	/// game lays its 3 x 3 tiles around the world's centre, so the terrain's centre (250, 250) is the world's
	/// (0, 0) where the tracks are. Each mode's objects sit under an inactive child named after the mode: the game
	/// copies what it needs from there.
	/// </summary>
	public static class Track
	{
		public const float Size = 500;
		public const float Radius = 60;   // the loop of the circuit, clockwise from its finish line at angle 0
		const int Checkpoints = 8;        // on the loop
		static TerrainData data;

		public static GameObject Build(string map)
		{
			int seed = System.Array.IndexOf(Scenes.RaceScenes, map);
			data = new TerrainData();
			data.heightmapResolution = 33;
			data.size = new Vector3(Size, 40, Size);
			float[,] heights = new float[33, 33];
			for (int z = 0; z < 33; z++)
			{
				for (int x = 0; x < 33; x++)
				{
					heights[z, x] = 0.2f + 0.03f * (1 + seed) * Mathf.Sin((x / 32f * 2 + seed * 0.25f) * 2 * Mathf.PI) * Mathf.Sin(z / 32f * 4 * Mathf.PI);
				}
			}
			data.SetHeights(0, 0, heights);

			TreePrototype tree = new TreePrototype();
			tree.prefab = Resources.Load<GameObject>(Prefabs.Tree);
			data.treePrototypes = new TreePrototype[] { tree };
			data.treeInstances = new TreeInstance[12];
			for (int i = 0; i < data.treeInstances.Length; i++)
			{
				Vector3 p = OnLoop(110 + 15 * (i % 3), i * Mathf.PI / 6);
				data.treeInstances[i].position = new Vector3(p.x / Size, p.y / data.size.y, p.z / Size);
				data.treeInstances[i].widthScale = 1;
				data.treeInstances[i].heightScale = 1 + 0.1f * (i % 4);
			}

			GameObject terrain = new GameObject(map);
			terrain.AddComponent<Terrain>().terrainData = data;
			terrain.AddComponent<TerrainCollider>().terrainData = data;

			// Race and A to B: a track with its checkpoints, the spline along it, objects and a starting grid.
			Transform race = Mode("Race", terrain);
			Circuit(race, 0, -2 * Mathf.PI, Checkpoints, true);
			Transform ab = Mode("ABRace", terrain);
			Circuit(ab, 0, -1.5f * Mathf.PI, 8, false);

			// Jam: the gate and the spots it moves between.
			Transform jam = Mode("Jam", terrain);
			Transform spots = Make.Obj("Checkpoints", jam).transform;
			for (int i = 0; i < 10; i++)
			{
				Make.Obj("Spot" + (i + 1), spots, OnLoop(i < 6 ? 45 : 75, i * 1.1f));
			}
			Make.Obj("Objects", jam);
			Gate("Gate", jam.Find("Objects"), OnLoop(45, 0), Quaternion.identity, 6, false);
			Grid(jam);

			// Collector: the pickups and the spots they stand at.
			Transform collector = Mode("Collector", terrain);
			spots = Make.Obj("Checkpoints", collector).transform;
			for (int i = 0; i < 12; i++)
			{
				Make.Obj("Spot" + (i + 1), spots, OnLoop(30 + 25 * (i % 3), i * 0.55f));
			}
			Transform objects = Make.Obj("Objects", collector).transform;
			for (int i = 0; i < 3; i++)
			{
				GameObject pickup = Make.Obj("Pickup" + (i + 1), objects, OnLoop(30, i * 2));
				pickup.AddComponent<SphereCollider>().isTrigger = true;
				pickup.GetComponent<SphereCollider>().radius = 3;
				pickup.AddComponent<Collectible>().token = Make.Obj("token", pickup.transform);
			}
			Grid(collector);

			// Free ride: places to visit around the loop.
			Transform free = Mode("Freeride", terrain);
			spots = Make.Obj("Checkpoints", free).transform;
			for (int i = 0; i < 6; i++)
			{
				Make.Obj("Spot" + (i + 1), spots, OnLoop(Radius, -i * Mathf.PI / 3));
			}
			Make.Obj("Objects", free);
			Grid(free);
			return terrain;
		}

		static Transform Mode(string name, GameObject terrain)
		{
			return Make.Off(Make.Obj(name, terrain.transform)).transform;
		}

		// The ground in the terrain's own coordinates, x and z from its corner.
		static Vector3 Ground(float x, float z)
		{
			return new Vector3(x, data.GetInterpolatedHeight(x / Size, z / Size), z);
		}

		// A point at radius and angle around the terrain's centre, on the ground.
		public static Vector3 OnLoop(float radius, float angle)
		{
			return Ground(Size / 2 + radius * Mathf.Cos(angle), Size / 2 + radius * Mathf.Sin(angle));
		}

		// Where the game puts a point of the terrain in the world.
		public static Vector3 World(Vector3 p)
		{
			return new Vector3(p.x - Size / 2, p.y, p.z - Size / 2);
		}

		// Facing along the loop, clockwise, at the angle.
		static Quaternion Along(float angle)
		{
			return Quaternion.LookRotation(new Vector3(Mathf.Sin(angle), 0, -Mathf.Cos(angle)));
		}

		// Track 0 of a mode: checkpoints from angle "from" to "to" on the loop (the finish line is the first of a
		// closed circuit, else the last), the spline along them (on a closed circuit from behind the grid, else
		// from the start to the finish gate), and the grid.
		static void Circuit(Transform mode, float from, float to, int count, bool closed)
		{
			Transform track = Make.Obj("0", mode).transform;
			Transform checkpoints = Make.Obj("Checkpoints", track).transform;
			float step = (to - from) / (closed ? count : count - 1);
			for (int i = 0; i < count; i++)
			{
				float angle = from + i * step;
				Gate("Checkpoint" + (i + 1), checkpoints, OnLoop(Radius, angle), Along(angle), 10, closed ? i == 0 : i == count - 1);
			}
			Make.Obj("Objects", track);

			GameObject spline = Make.Off(Make.Obj("Spline", track));
			spline.AddComponent<CurvySpline>();
			float start = closed ? from + 40 / Radius : from;
			float end = closed ? start - 2 * Mathf.PI : to;
			for (int i = 0; i <= 40; i++)
			{
				Make.Obj("P" + i, spline.transform, OnLoop(Radius, start + (end - start) * i / 40));
			}
			Grid(track);
		}

		// SpawnPoints/Grid/P1..P6: two columns behind the loop's angle 0, facing along it.
		static void Grid(Transform parent)
		{
			Transform grid = Make.Obj("Grid", Make.Obj("SpawnPoints", parent).transform).transform;
			for (int i = 0; i < 6; i++)
			{
				float angle = (15 + 6 * (i / 2)) / Radius;
				GameObject point = Make.Obj("P" + (i + 1), grid, OnLoop(Radius + (i % 2 == 0 ? -3 : 3), angle));
				point.transform.rotation = Along(angle);
			}
		}

		static void Gate(string name, Transform parent, Vector3 position, Quaternion rotation, float radius, bool finish)
		{
			GameObject go = Make.Obj(name, parent, position);
			go.transform.rotation = rotation;
			SphereCollider trigger = go.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = radius;
			CheckPoint checkpoint = go.AddComponent<CheckPoint>();
			checkpoint.isFinishLine = finish;
			checkpoint.color = finish ? Color.white : new Color(1, 0.9f, 0);
			checkpoint.particles = new ParticleSystem[] { Make.Add<ParticleSystem>("Particles", go.transform) };
		}
	}
}
