/*
 * Builds a 3×3 grid of copies of a reference Unity terrain around the origin, then bakes the
 * terrain's trees into combined meshes under each copy. The grid is made either from the terrain
 * itself with its trees removed, or from a downsampled mesh with its splat textures. CreateTerrain
 * drives everything: it records the reference size, lightmap and resolution in shared fields, then
 * calls CreateTerrainMesh, SetupColliders and CreateTrees in turn. Only the centre copy keeps its
 * child colliders. GetHeight, GetNormal and GetLightMapuv fold world coordinates into the
 * reference terrain's extent, so they rely on CreateTerrain having stored that size first.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(GameLogic))]
public class TerrainManager : MonoBehaviour
{
	/// <summary>
	/// Copies per side of the terrain grid; 3 gives 9 copies, with index 4 in the centre.
	/// </summary>
	const int NUM_TERRAINS	= 3;
	/// <summary>
	/// Tree slices per side in normalized terrain space; 4 gives 16 slices, each 0.25 wide.
	/// </summary>
	const int NUM_SLICE		= 4;
	
	/// <summary>
	/// Names of reference-terrain children left out of the copies; CreateTerrain overwrites this
	/// with its excluded argument.
	/// </summary>
	[SerializeField] string[] excludedChildren	= null;
	
	/// <summary>
	/// Set by the first Awake; any later instance destroys its own GameObject.
	/// </summary>
	private static TerrainManager instance		= null;
	/// <summary>
	/// Downsampling level; CreateTerrainMesh keeps every 2^TMR-th heightmap sample.
	/// </summary>
	private	TerrainMeshResolution TMR;
	
	/// <summary>
	/// The NUM_TERRAINS×NUM_TERRAINS copies in row-major order, row j along z and column k along x;
	/// null until CreateTerrain builds them.
	/// </summary>
	private GameObject[]	terrains				= null;
	private Terrain			ref_terrain				= null;
	private Texture2D		lightmapTexture			= null;
	/// <summary>
	/// Reference terrain width (x) and depth (z); the lookup methods divide by it, so it must be
	/// set before they are called.
	/// </summary>
	private Vector2			referenceSize			= Vector2.zero;
	
	
    public static TerrainManager Instance
    {
        get
        {
        	return instance;
        }
    }
    
	public string[] ExcludedChildren
    {
        get
        {
        	return excludedChildren;
        }
    }
	
    public Texture2D LightmapTexture
    {
        get
        {
        	return lightmapTexture;
        }
    }
    
    /// <summary>
    /// Width and depth of one grid copy, taken from the reference terrain data.
    /// </summary>
    public Vector2 TerrainSize
    {
        get
        {
        	return referenceSize;
        }
    }
    
	/// <summary>
	/// Merges one copy of fromMesh per matrix into a single mesh. Only positions are transformed,
	/// by MultiplyPoint; normals, tangents and other channels are copied as they are. Each
	/// submesh's indices are offset by instance times vertex count. Example: with 100 vertices and
	/// 3 matrices the result has 300 vertices, and index 5 of instance 2 becomes 205.
	/// </summary>
	Mesh CreateInstancedMesh (Mesh fromMesh, Matrix4x4[] instances)
	{
		int instance_count = instances.Length;
		// No matrices yields an empty mesh instead of zero-length arrays.
		if (instance_count == 0)
			return new Mesh();

		int vert_count = fromMesh.vertexCount;
        // A channel whose length differs from the vertex count is left null, then skipped both in
        // the copy loop and when assigning to the new mesh.
        BoneWeight[] boneWeights = fromMesh.boneWeights.Length != vert_count ? null : new BoneWeight[vert_count * instance_count];
		Color[] colors			 = fromMesh.colors.Length != vert_count ? null : new Color[vert_count * instance_count];
		Color32[] colors32		 = fromMesh.colors32.Length != vert_count ? null : new Color32[vert_count * instance_count];
		Vector3[] normals		 = fromMesh.normals.Length != vert_count ? null : new Vector3[vert_count * instance_count];
		Vector4[] tangents		 = fromMesh.tangents.Length != vert_count ? null : new Vector4[vert_count * instance_count];
		Vector2[] uv			 = fromMesh.uv.Length != vert_count ? null : new Vector2[vert_count * instance_count];
		Vector2[] uv1			 = fromMesh.uv1.Length != vert_count ? null : new Vector2[vert_count * instance_count];
		Vector2[] uv2			 = fromMesh.uv2.Length != vert_count ? null : new Vector2[vert_count * instance_count];
		Vector3[] vertices		 = new Vector3[vert_count * instance_count];

		for (int inst = 0; inst < instance_count; inst++) {
			for (int vert = 0; vert < vert_count; vert++) {
				// Instances occupy consecutive blocks of vert_count vertices.
				int idx = inst * vert_count + vert;
				vertices[idx] = instances[inst].MultiplyPoint (fromMesh.vertices [vert]);
				if (boneWeights != null) boneWeights[idx] = fromMesh.boneWeights [vert];
				if (colors != null) colors[idx] = fromMesh.colors [vert];
				if (colors32 != null) colors32[idx] = fromMesh.colors32 [vert];
				if (normals != null) normals[idx] = fromMesh.normals [vert];
				if (tangents != null) tangents[idx] = fromMesh.tangents [vert];
				if (uv != null) uv[idx] = fromMesh.uv [vert];
				if (uv1 != null) uv1[idx] = fromMesh.uv1 [vert];
				if (uv2 != null) uv2[idx] = fromMesh.uv2 [vert];
			}
		}
	
		List<int[]> indices = new List<int[]>();
		for (int sm = 0; sm < fromMesh.subMeshCount; sm++) {
			int[] triangles = fromMesh.GetTriangles(sm);
			int[] trans = new int[triangles.Length * instance_count];
			for (int inst = 0; inst < instance_count; inst++) {
				for (int i = 0; i < triangles.Length; i++) {
					// Shifts each index into its instance's vertex block.
					trans [inst * triangles.Length + i] = triangles [i] + inst * vert_count;
				}
			}
			indices.Add(trans);
		}
		
		Mesh newMesh 				= new Mesh();
		newMesh.vertices 			= vertices;
		// Bind poses are taken unchanged from the source, since bone weights are copied per vertex
		// without change.
		newMesh.bindposes			= fromMesh.bindposes;
        if (boneWeights != null)  newMesh.boneWeights 	= boneWeights;
		if (colors != null)		  newMesh.colors 		= colors;
		if (colors32 != null)	  newMesh.colors32  	= colors32;
		if (normals != null)	  newMesh.normals		= normals;
		if (tangents != null)	  newMesh.tangents		= tangents;
		if (uv != null)			  newMesh.uv			= uv;
		if (uv1 != null)		  newMesh.uv1			= uv1;
		if (uv2 != null)		  newMesh.uv2			= uv2;
		// The submesh count must be set before SetTriangles fills each submesh by index.
		newMesh.subMeshCount 		= indices.Count;
		for (int i = 0; i < indices.Count; i++) {
			newMesh.SetTriangles(indices[i], i);
		}
		return newMesh;
	}
	
	// Non-optimal way to find SplatAlpha texture.
	Texture2D GetTerrainAlphaTexture()
	{
		
		// Searches every loaded Texture2D, not just scene objects, and returns the first whose
		// name contains the splat-alpha name; returns null with a warning if none matches.
		Texture2D[] textures = Resources.FindObjectsOfTypeAll<Texture2D>();
		for (int i =0; i < textures.Length; i++)
		{
			if (textures[i].name.Contains("SplatAlpha 0"))
			{
				return textures[i];
			}
		}
		Debug.LogWarning("Can't find SplatAlpha 0 texture");
		return null;
	}
   
    /// Generate Meshes from given Terrain
    Mesh CreateTerrainMesh(TerrainData terrain)
    {
		float sTime 			= Time.realtimeSinceStartup;
		
        int res_x 				= terrain.heightmapWidth;
        int res_y 				= terrain.heightmapHeight;
		// Sampling step is 2 raised to the TMR integer value; a value of 2 keeps every 4th
		// heightmap sample.
		int ratio				= (int)Mathf.Pow(2, (int)TMR);

        // Spacing between kept samples in world units; y stays the full terrain height because
        // GetHeights returns heights normalized to 0..1.
        Vector3 scale 			= new Vector3(terrain.size.x / (res_x-1) * ratio, terrain.size.y, terrain.size.z / (res_y-1) * ratio);
        // Maps an original heightmap sample index to a 0..1 UV across the whole heightmap.
        Vector3 uv_scale		= new Vector2(1f / (res_x-1), 1f / (res_y-1));
        float[,] heights 		= terrain.GetHeights(0, 0, res_x, res_y);
		
		// Kept samples per side: 513 samples with ratio 4 gives (512/4)+1 = 129.
		res_x	= ((res_x-1) / ratio) + 1;
		res_y	= ((res_y-1) / ratio) + 1;
		
		Vector3[] vertices 		= new Vector3[res_x * res_y];
		Vector3[] normals 		= new Vector3[res_x * res_y];
		Vector2[] uvs			= new Vector2[res_x * res_y];
		
		for (int y=0; y < res_y; y++)
		{
        	for (int x=0; x < res_x; x++)
            {
 				// Loop variable y supplies world x and loop variable x supplies world z; the
 				// height array is indexed with the z sample first, as GetHeights stores rows along
 				// z.
 				vertices[(y * res_x) + x]	= Vector3.Scale(scale, new Vector3(y, heights[(x * ratio), (y * ratio)], x));
				normals[(y * res_x) + x]	= terrain.GetInterpolatedNormal(y / (float)res_y, x / (float)res_x);
				// UVs use the original sample indices, so the far edge reaches exactly 1 when the
				// sample count minus one is divisible by ratio, e.g. 128*4/512.
				uvs[(y * res_x) + x]		= Vector2.Scale( new Vector2((y * ratio), (x * ratio)), uv_scale);
			}
        }

        int cnt = 0;
        // Two triangles per grid cell, six indices each, over (res_x-1)*(res_y-1) cells.
        int[] new_terrain_triangles = new int[(res_x-1) * (res_y-1) * 6];
        for (int y=0; y < res_y-1; y++)
        {
            for (int x=0; x < res_x-1; x++)
            {
				// First triangle: this sample, the next one in the row, and the one in the next
				// row.
				new_terrain_triangles[cnt++] = ((y+0) * res_x) + x;
				new_terrain_triangles[cnt++] = ((y+0) * res_x) + x + 1;
				new_terrain_triangles[cnt++] = ((y+1) * res_x) + x;
				
				// Second triangle closes the cell with the diagonal corner.
				new_terrain_triangles[cnt++] = ((y+1) * res_x) + x;
				new_terrain_triangles[cnt++] = ((y+0) * res_x) + x + 1;
				new_terrain_triangles[cnt++] = ((y+1) * res_x) + x + 1;
            }
        }

        Mesh newMesh				= new Mesh();
        newMesh.name				= terrain.name + " mesh";
        newMesh.vertices			= vertices;
        newMesh.normals				= normals;
        newMesh.uv					= uvs;
        // The same UVs also fill the second UV channel.
        newMesh.uv1					= uvs;
        newMesh.SetIndices(new_terrain_triangles, MeshTopology.Triangles, 0);
        newMesh.RecalculateBounds();
		Debug.Log("Create Terrain Mesh in "+(Time.realtimeSinceStartup-sTime).ToString()+"s");
        return newMesh;
    }
	
    /// <summary>
    /// Sorts the terrain's tree instances into a 4×4 grid of slices by normalized position and
    /// merges each slice's trees of one prototype into a single mesh. That mesh is added as a child
    /// of every terrain copy, together with one capsule collider per tree when the prototype prefab
    /// has one. The terrains array must already be filled.
    /// </summary>
    void CreateTrees(TerrainData terrainData)
	{
		float sTime = Time.realtimeSinceStartup;
	
		TreeSlice[]	slices	= new TreeSlice[NUM_SLICE*NUM_SLICE];
		
		float WIDTH  = 1.0f/NUM_SLICE;
		float HEIGHT = 1.0f/NUM_SLICE;
		
		float h = 0.0f;
		
		for (int y=0; y<NUM_SLICE; y++)
		{
			float w = 0.0f;
			
			for (int x=0; x<NUM_SLICE; x++)
			{
				// Slice rects tile 0..1 in normalized terrain space; row y spans z and column x
				// spans x.
				slices[y*NUM_SLICE+x].rc = new Rect(w,h,WIDTH,HEIGHT);
				slices[y*NUM_SLICE+x].trees = new Dictionary<int,List<Matrix4x4>>();
				
				w+=WIDTH;
			}
			
			h+=HEIGHT;
		}
		
		foreach (TreeInstance tree in terrainData.treeInstances)
		{
			float x = tree.position.x;
			float z = tree.position.z;
			
			for (int i=0; i<NUM_SLICE*NUM_SLICE; i++)
			{
				float xm = slices[i].rc.min.x;
				float zm = slices[i].rc.min.y;
				float xM = slices[i].rc.max.x;
				float zM = slices[i].rc.max.y;
				
				// Half-open bounds, so a tree lying on an edge shared by two slices goes into only
				// one of them.
				if (x >= xm && x < xM && z >= zm && z < zM)
				{
					// Tree positions are normalized, so scaling by the terrain size gives an
					// offset from the terrain origin.
					Vector3 position	= Vector3.Scale(tree.position, terrainData.size);
					// Width scale applies to x and z and height scale to y; the position becomes
					// the translation column, and no rotation is applied.
					Matrix4x4 M			= Matrix4x4.Scale(new Vector3(tree.widthScale, tree.heightScale, tree.widthScale));
					M.SetColumn(3,		new Vector4(position.x,position.y,position.z,1.0f));
					
					List<Matrix4x4> meshTrees = null;
					// Groups matrices by prototype index, creating the list on a prototype's first
					// tree in this slice.
					slices[i].trees.TryGetValue(tree.prototypeIndex, out meshTrees);
	
					if(meshTrees == null) 
					{
						meshTrees = new List<Matrix4x4>();
						meshTrees.Add(M);
						slices[i].trees.Add(tree.prototypeIndex, meshTrees);
					}
					else
					{
						meshTrees.Add(M);
					}
				}
			}
		}
		
		for (int i = 0; i < NUM_SLICE*NUM_SLICE; i++) {
			// One mesh node per prototype present in the slice, filled in dictionary key order
			// through j.
			slices[i].meshes  = new MeshNode[slices[i].trees.Count];	

			int j = 0;
			foreach(int prefabIndex in slices[i].trees.Keys)
			{
				List<Matrix4x4> instances = null;
				if(slices[i].trees.TryGetValue(prefabIndex, out instances))
				{
					// The prototype prefab needs a MeshFilter; its shared mesh is the template
					// repeated for each instance.
					Mesh myMesh						= terrainData.treePrototypes[prefabIndex].prefab.GetComponent<MeshFilter>().sharedMesh;
					slices[i].meshes[j].prefabIndex	= prefabIndex;
					slices[i].meshes[j].mesh		= CreateInstancedMesh(myMesh, instances.ToArray());
					j++;
				}
			}
		}
		
		// Each terrain copy gets its own GameObjects, but all copies reference the same combined
		// mesh objects.
		foreach (GameObject terrain in terrains)
		{
			for (int i = 0; i < NUM_SLICE*NUM_SLICE; i++) {
				for (int j = 0; j < slices [i].meshes.Length; j ++) {
					
					int prefabIndex						= slices[i].meshes[j].prefabIndex;
					GameObject	newTrees				= new GameObject(terrainData.treePrototypes[prefabIndex].prefab.name + "_Slice_" + i);
					newTrees.transform.parent			= terrain.transform;
					// A zero local position works because the instance matrices already hold
					// offsets from the terrain origin.
					newTrees.transform.localPosition	= new Vector3(0, 0, 0);
					
					MeshFilter filter 					= newTrees.AddComponent<MeshFilter>();
					filter.sharedMesh					= slices[i].meshes[j].mesh;
					
					MeshRenderer renderer				= newTrees.AddComponent<MeshRenderer>();
					renderer.castShadows				= false;
					renderer.receiveShadows				= false;
					
					Material[] mats						= terrainData.treePrototypes[prefabIndex].prefab.renderer.sharedMaterials;
					// Reading renderer.materials returns this renderer's own material instances,
					// which the loop below edits without touching the prefab's materials.
					renderer.materials					= mats;

					// Copies the main texture, offset and scale, then replaces the soft-occlusion
					// leaf and bark shaders with a cutout or a mobile diffuse shader; any other
					// shader is only logged.
					for (int k = 0; k < mats.Length; k++) {						
						Texture texture				= mats[k].GetTexture("_MainTex");
						Vector2 textureOffset		= mats[k].GetTextureOffset("_MainTex");
						Vector2 textureScale		= mats[k].GetTextureScale("_MainTex");
						
						renderer.materials[k].SetTexture("_MainTex", texture);
						renderer.materials[k].SetTextureOffset("_MainTex", textureOffset);
						renderer.materials[k].SetTextureScale("_MainTex", textureScale);
						
						if (mats[k].shader.name == "Nature/Tree Soft Occlusion Leaves") {
							renderer.materials[k].shader = Shader.Find("Transparent/Cutout/Diffuse");
							renderer.materials[k].SetColor("_Color", Color.white);
							// Keeps the alpha cutoff of the source leaf material.
							renderer.materials[k].SetFloat("_Cutoff", mats[k].GetFloat("_Cutoff"));
						} else if (mats[k].shader.name == "Nature/Tree Soft Occlusion Bark") {
							renderer.materials[k].shader = Shader.Find("Mobile/Diffuse");
						} else {
							Debug.LogWarning("Invalid shader van a fán bakker! Aminek a neve:"+mats[k].shader.name);
						}
					}
					
					// Walks every key but only acts when it matches the current prefabIndex,
					// adding one collider object per tree at that tree's translation column, with
					// the prefab capsule's center, direction, height and radius copied as they
					// are.
					foreach(int prefabIndex2 in slices[i].trees.Keys)
					{
						CapsuleCollider capsuleCollider	= terrainData.treePrototypes[prefabIndex2].prefab.GetComponent<CapsuleCollider>();
						
						List<Matrix4x4> instances = null;
						if(capsuleCollider && prefabIndex2 == prefabIndex && slices[i].trees.TryGetValue(prefabIndex2, out instances))
						{
							foreach (Matrix4x4 m4 in instances) {
								GameObject capsule					= new GameObject();
								capsule.name						= "Tree Collider";
								capsule.transform.parent			= newTrees.transform;
								
								Vector4 v4							= m4.GetColumn(3);
								capsule.transform.localPosition		= new Vector3(v4.x,v4.y,v4.z);
								
								CapsuleCollider newCapsuleCollider	= capsule.AddComponent<CapsuleCollider>();
								newCapsuleCollider.center			= capsuleCollider.center;
								newCapsuleCollider.direction		= capsuleCollider.direction;
								newCapsuleCollider.height			= capsuleCollider.height;
								newCapsuleCollider.radius			= capsuleCollider.radius;
							}
						}
					}
						
				}
			}
		}
		
		Debug.Log("Create Trees in "+(Time.realtimeSinceStartup-sTime).ToString()+"s");
	}
	
	/// <summary>
	/// With purgecolliders set, removes each collider that is neither on the object called name nor
	/// a TerrainCollider. Its whole GameObject is destroyed when that object has no Renderer;
	/// otherwise only the collider component is destroyed. Kept colliders move to the Terrain
	/// layer. Without the flag, every collider's object simply moves to that layer. CreateTerrain
	/// passes false only for the centre copy.
	/// </summary>
	void SetupColliders(ref Collider[] colliders, string name, bool purgecolliders)
	{
		if (purgecolliders) {
			for (int i = 0; i < colliders.Length; i++) {
		
				if (colliders[i].gameObject.name!=name && !(colliders[i] is TerrainCollider)) {
					if (colliders[i].gameObject.GetComponent<Renderer>()==null) {
						GameObject.DestroyImmediate(colliders[i].gameObject);
					} else {
						GameObject.DestroyImmediate(colliders[i]);
					}
				} else {
					if (colliders[i] != null) colliders[i].gameObject.layer = LayerMask.NameToLayer("Terrain");
				}
			}
		} else {
			for (int i = 0; i < colliders.Length; i++) {
				colliders[i].gameObject.layer = LayerMask.NameToLayer("Terrain");
			}
		}
	}
	
    /// <summary>
    /// Given a reference GameObject with a Terrain, stores its size, lightmap and excluded names.
    /// It then builds the 3×3 grid, from a generated mesh for any TMR except Default, or from
    /// copies of the terrain itself for Default, and finally adds trees. With a null reference, or
    /// one without a Terrain, it clears the stored state and destroys any existing copies.
    /// </summary>
    public void CreateTerrain(GameObject referenceTerrain, string[] excluded, TerrainMeshResolution tmr)
    {
		float sTime = Time.realtimeSinceStartup;
		TMR			= tmr;
	
        if(referenceTerrain != null)
        {
        	// Assigns and tests in one step; the else branch near the end handles a reference with
        	// no Terrain.
        	if ((ref_terrain = referenceTerrain.GetComponent<Terrain>()) != null) {
				excludedChildren = excluded;
	    		referenceSize	= new Vector2(ref_terrain.terrainData.size.x, ref_terrain.terrainData.size.z);
	    		
	    		// Takes the far lightmap only for a valid lightmap slot; otherwise lightmapTexture
	    		// keeps its previous value.
	    		if (ref_terrain.lightmapIndex >= 0 && ref_terrain.lightmapIndex < LightmapSettings.lightmaps.Length) {
		    		lightmapTexture	= LightmapSettings.lightmaps[ref_terrain.lightmapIndex].lightmapFar;
		    	}	
	        	if (TMR != TerrainMeshResolution.Default){
			        TerrainData terrainData		= ref_terrain.terrainData;
			        Mesh lowResMesh				= CreateTerrainMesh(terrainData);
			        		
					GameObject terrainGO	= new GameObject("TerrainMesh");
		        	terrainGO.layer			= LayerMask.NameToLayer("Terrain");
					terrainGO.transform.position = Vector3.zero;		
					
					MeshCollider	myCollider = terrainGO.AddComponent<MeshCollider>();		
			    	MeshFilter		myMF	   = terrainGO.AddComponent<MeshFilter>();
			    	MeshRenderer	myMR	   = terrainGO.AddComponent<MeshRenderer>();
			    	
			    	myCollider.sharedMesh	   = lowResMesh;
			    	myMF.sharedMesh			   = lowResMesh;
			    	// The built-in terrain diffuse shader; its splat and _Control textures are set
			    	// below.
			    	myMR.material			   = new Material(Shader.Find("Nature/Terrain/Diffuse"));
			    	myMR.lightmapIndex		   = ref_terrain.lightmapIndex;
			    	myMR.castShadows		   = false;
			    	myMR.receiveShadows		   = false;
			    	
			    	for (int i = 0; i < terrainData.splatPrototypes.Length; i++) {
			    		
	        			Texture texture		  = terrainData.splatPrototypes[i].texture;
	        			Vector2 textureOffset = terrainData.splatPrototypes[i].tileOffset;
	        			Vector2 textureScale  = terrainData.splatPrototypes[i].tileSize;
	        			string splat		  = "_Splat" + i;
			        	
				    	myMR.material.SetTexture(splat, texture);
				    	myMR.material.SetTextureOffset(splat, textureOffset);
				    	// Tiling equals terrain size over tile size; a 1000 m terrain with 20 m
				    	// tiles repeats 50 times across its 0..1 UVs.
				    	myMR.material.SetTextureScale(splat, new Vector2(referenceSize.x / textureScale.x, referenceSize.y / textureScale.y));
			    	}
			    	
			    	// The control map weights the splat textures and is null when no matching
			    	// texture is loaded.
			    	myMR.material.SetTexture("_Control", GetTerrainAlphaTexture());
			    	
			    	// Copies each child not named in excluded under the mesh object; position
			    	// keeps the child's local offset, and rotation is set from the child's local
			    	// rotation.
			    	for (int i = 0; i < referenceTerrain.transform.childCount; i ++) {
			    		Transform child = referenceTerrain.transform.GetChild(i);
			    		
			    		bool bEnabled = true;
			    		for (int e = 0; e < excluded.Length; e ++) {
			    			if (excluded[e]==child.name) {
			    				bEnabled = false;
			    				break;
			    			}
			    		}
			    		
			    		if (bEnabled) {
							GameObject newGO	   = (GameObject)Instantiate(child.gameObject);
							newGO.transform.parent = terrainGO.transform;
							
							newGO.transform.localPosition = child.localPosition;
							newGO.transform.rotation      = child.localRotation;
			    		}
			    	}
			    	
			    	int c = 0;
			    	// Copies start 1.5 terrain sizes below the origin on x and z; for a 1000 m
			    	// terrain they sit at -1500, -500 and 500 on each axis, so the centre copy
			    	// spans -500..500.
			    	terrains		= new GameObject[NUM_TERRAINS*NUM_TERRAINS];
					float zZ		= -referenceSize.y*NUM_TERRAINS*0.5f;
					for (int j = 0; j < NUM_TERRAINS; j++) {
						float xX = -referenceSize.x*NUM_TERRAINS*0.5f;
						for (int k = 0; k < NUM_TERRAINS; k++) {
							GameObject newTerrain = (GameObject)Instantiate(terrainGO, new Vector3(xX, 0.0f, zZ), Quaternion.identity);
							newTerrain.name = referenceTerrain.name + (j*NUM_TERRAINS+k).ToString();
	        				newTerrain.transform.parent = transform;
							
	        				terrains[j*NUM_TERRAINS+k] = newTerrain;			
							xX += referenceSize.x;
							
							Collider[] colliders = newTerrain.GetComponentsInChildren<Collider>();
							// c counts copies in creation order, so only the fifth of nine copies,
							// the centre, keeps its child colliders.
							SetupColliders(ref colliders, newTerrain.name, (c++)!=(NUM_TERRAINS*NUM_TERRAINS)/2);
						}
						zZ += referenceSize.y;
					}
			    	// The template is no longer needed once Instantiate has copied it into every
			    	// grid slot.
			    	GameObject.DestroyImmediate(terrainGO);
		    	}
		    	else
		    	{
			        // Works on a copy of the TerrainData so that clearing its trees leaves the
			        // reference asset intact; trees are baked as meshes from the original data
			        // afterwards.
			        TerrainData td = (TerrainData)Instantiate(referenceTerrain.GetComponent<Terrain>().terrainData);
			        td.treeInstances = new TreeInstance[0];
			        td.treePrototypes = new TreePrototype[0];
			        
			        GameObject newterrain = (GameObject)Instantiate(referenceTerrain, Vector3.zero, Quaternion.identity);
			        
			        Terrain terrain					= newterrain.GetComponent<Terrain>();
			        // High pixel error and basemap distance lower the copies' rendering detail.
			        terrain.heightmapPixelError		= 100;
			        terrain.basemapDistance 		= 100;
			        terrain.terrainData				= td;
			        terrain.castShadows				= false;  
			        newterrain.layer				= LayerMask.NameToLayer("Terrain");
			        
			        for (int i = 0; i < excluded.Length; i++) {
				        Transform t = newterrain.transform.Find(excluded[i]);
				        if (t) {
			    			t.parent = null;
				        	GameObject.DestroyImmediate(t.gameObject);
				    	}
			    	}
			    	
			    	int c = 0;
					
					float zZ		= -referenceSize.y*NUM_TERRAINS*0.5f;
			    	terrains		= new GameObject[NUM_TERRAINS*NUM_TERRAINS];
					for (int j = 0; j < NUM_TERRAINS; j++) {
						float xX = -referenceSize.x*NUM_TERRAINS*0.5f;
						for (int k = 0; k < NUM_TERRAINS; k++) {
	        				GameObject newTerrain = (GameObject)Instantiate(newterrain, new Vector3(xX, 0.0f, zZ), Quaternion.identity);
	        				newTerrain.name = referenceTerrain.name + (j*NUM_TERRAINS+k).ToString();
	        				newTerrain.transform.parent = transform;
	        				
	        				terrains[j*NUM_TERRAINS+k] = newTerrain;
							
							xX += referenceSize.x;
							
							Collider[] colliders = newTerrain.GetComponentsInChildren<Collider>();

							SetupColliders(ref colliders, newTerrain.name, (c++)!=(NUM_TERRAINS*NUM_TERRAINS)/2);
						}
						
						zZ += referenceSize.y;
					}
			        		
					// Links each copy to its neighbours so Unity can match seams between them. top
					// is the next row along +z (j+1) and bottom the previous row; copies on the
					// grid edge get null on their open sides.
					for (int j = 0; j < NUM_TERRAINS; j++) {
						int jPrev = j+1;
						int jNext = j-1;
						
						for (int k = 0; k < NUM_TERRAINS; k++) {
							int kPrev = k-1;
							int kNext = k+1;
							
							Terrain left		= (kPrev >= 0)			? terrains[j*NUM_TERRAINS+kPrev].GetComponent<Terrain>() : null;
							Terrain right		= (kNext < NUM_TERRAINS)	? terrains[j*NUM_TERRAINS+kNext].GetComponent<Terrain>() : null;
							Terrain top			= (jPrev < NUM_TERRAINS)	? terrains[jPrev*NUM_TERRAINS+k].GetComponent<Terrain>() : null;
							Terrain bottom		= (jNext >= 0)			? terrains[jNext*NUM_TERRAINS+k].GetComponent<Terrain>() : null;
							
							Terrain middle		= terrains[j*NUM_TERRAINS+k].GetComponent<Terrain>() ;
							
							if (middle != null) middle.SetNeighbors(left,top,right,bottom);
						}
					}
					
					// Removes the stripped template once the grid copies exist.
					GameObject.DestroyImmediate(newterrain);
				}
				// Both branches bake trees from the reference terrain's original data, after
				// terrains has been filled.
				CreateTrees(ref_terrain.terrainData);
			}
			else
			{
				// Clears everything CreateTerrain stores, so the lookup methods have no size to
				// work with.
				excludedChildren		= null;
				ref_terrain				= null;
		        lightmapTexture			= null;
		        referenceSize			= Vector2.zero;
		       	if (terrains != null) {
			       	for (int i = 0; i < terrains.Length; i ++) {
						GameObject.Destroy(terrains[i]);
					}
				}
				terrains				= null;
			}
        }
        else
        {
        	excludedChildren			= null;
			ref_terrain					= null;
	        lightmapTexture				= null;
	        referenceSize				= Vector2.zero;
	        if (terrains != null) {
		        for (int i = 0; i < terrains.Length; i ++) {
					GameObject.Destroy(terrains[i]);
				}
			}
			terrains					= null;
        }
        
		Debug.Log("Create terrain : "+(Time.realtimeSinceStartup-sTime).ToString()+"s");
    }
  
    /// <summary>
    /// Keeps the first instance as the singleton; a later one destroys its whole GameObject,
    /// including the required GameLogic.
    /// </summary>
    void Awake()
    {
    	if(instance != null)
    	{
    		Destroy(gameObject);
    		return;
    	}
    	
    	instance = this;
    }    
	
	/// <summary>
	/// Folds a world x/z position (y here is world z) into the centre copy's range by adding or
	/// subtracting one terrain size, normalizes it to 0..1, and samples the reference terrain
	/// there. Example: with size 1000, x = 700 becomes -300, giving 0.2. Only one size is added or
	/// removed per axis, so inputs more than 1.5 sizes from the origin stay outside 0..1.
	/// </summary>
	public float GetHeight(float x, float y)
	{
		float x2 = referenceSize.x * 0.5f;
		float y2 = referenceSize.y * 0.5f;
		if (x > x2)
			x -= referenceSize.x;
		if (x < -x2)
			x += referenceSize.x;
		if (y > y2)
			y -= referenceSize.y;
		if (y < -y2)
			y += referenceSize.y;
		
		float X = (x+x2)/referenceSize.x;
		float Y = (y+y2)/referenceSize.y;
		return ref_terrain.terrainData.GetInterpolatedHeight(X, Y);
	}
    
	/// <summary>
	/// Same folding and normalization as GetHeight, returning the reference terrain's interpolated
	/// normal.
	/// </summary>
	public Vector3 GetNormal(float x, float y)
	{
		float x2 = referenceSize.x * 0.5f;
		float y2 = referenceSize.y * 0.5f;
		if (x > x2)
			x -= referenceSize.x;
		if (x < -x2)
			x += referenceSize.x;
		if (y > y2)
			y -= referenceSize.y;
		if (y < -y2)
			y += referenceSize.y;
		
		float X = (x+x2)/referenceSize.x;
		float Y = (y+y2)/referenceSize.y;

		return ref_terrain.terrainData.GetInterpolatedNormal(X, Y);
	}

    /// <summary>
    /// Same folding as GetHeight; the normalized 0..1 position is returned directly as the lightmap
    /// UV.
    /// </summary>
    public Vector2 GetLightMapuv(float x, float y)
    {
    	float x2 = referenceSize.x * 0.5f;
		float y2 = referenceSize.y * 0.5f;
		if (x > x2)
			x -= referenceSize.x;
		if (x < -x2)
			x += referenceSize.x;
		if (y > y2)
			y -= referenceSize.y;
		if (y < -y2)
			y += referenceSize.y;
		
		float X = (x+x2)/referenceSize.x;
		float Y = (y+y2)/referenceSize.y;
			
		return new Vector2(X, Y);
	}
		
	/// <summary>
	/// Returns the middle entry of terrains, index 4 in the 3×3 grid, which is the centre copy that
	/// keeps its colliders; returns null before CreateTerrain builds the grid.
	/// </summary>
	public GameObject GetPlayerArea()
	{
		if (terrains != null)
		{
			return terrains[((terrains.Length-1)/2)];
		}
		return null;
	}
	
	/// <summary>
	/// Reports whether the centre copy has a direct child named WaterTriggers; it uses
	/// GetPlayerArea's result directly, so the grid must exist.
	/// </summary>
	public bool CheckWater()
	{
    	GameObject playerArea	= GetPlayerArea();
    	return playerArea.transform.FindChild("WaterTriggers")!=null;
	}
	
}
