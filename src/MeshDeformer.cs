/*
 * Turns the IMeshDeformation components on this object into blend shapes on one mesh and drives
 * their weights each frame from each DeformationAmount through a SkinnedMeshRenderer. Awake builds
 * or reuses that mesh, which is shared statically by objects with the same sorted deformation
 * names. While weights change, the skinned renderer draws. Once no weight has changed for half a
 * second, the pose is baked into a plain mesh on a child object and the skinned renderer is turned
 * off. Baked meshes are shared too, keyed by names and rounded weights.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class MeshDeformer : MonoBehaviour {
	
	/// <summary>
	/// Child object that shows the baked pose. It is created on the first bake, reused afterwards,
	/// and kept active only while the skinned renderer is off.
	/// </summary>
	private GameObject CachedMeshObject;
	private SkinnedMeshRenderer SkinnedMeshRenderer;
	/// <summary>
	/// Last weight written per deformation name, in the range 0-100.
	/// </summary>
	private Dictionary<string, float> LastWeights;
	/// <summary>
	/// Sorted-name key of this object's blend mesh, set in StartVertices. It prefixes this object's
	/// BlendShapeIndices keys.
	/// </summary>
	private string BlendMeshKey;

	public float LastBlendUpdate = -1;

	private MeshFilter MeshFilter {
		get {
			return gameObject.GetComponent<MeshFilter>();
		}
	}

	private IEnumerable<IMeshDeformation> MeshDeformations {
		get {
			return gameObject.GetComponents<IMeshDeformation>();
		}
	}

	/// <summary>
	/// Static, so objects with the same deformation names share meshes and indices across all
	/// instances. Indices are keyed by the blend mesh's key and the name, as one name can sit in
	/// meshes built from different sets.
	/// </summary>
	private static Dictionary<string, int> BlendShapeIndices;
	private static Dictionary<string, Mesh> BlendMeshCache;
	private static Dictionary<string, Mesh> BakedMeshCache;

	private void UpdateBlendShapes(){
        var renderer = SkinnedMeshRenderer;
        foreach(var deformation in MeshDeformations) {
        	// The set of deformations must be the one seen in Awake, because only names indexed
        	// there can be looked up.
        	var shapeIndex = BlendShapeIndices[BlendMeshKey + ":" + deformation.DeformationName];
        	// DeformationAmount times 100, clamped to 0-100: 0.37 becomes 37 and 1.4 becomes 100.
        	var shapeWeight = Mathf.Min(100.0f, Mathf.Max(0.0f, deformation.DeformationAmount * 100.0f));

        	float lastWeight;
        	if (!LastWeights.TryGetValue(deformation.DeformationName, out lastWeight)) {
        		// An unseen name gets -1, so its first weight, even 0, differs by at least 1 and
        		// is written.
        		lastWeight = -1.0f;
        	}

        	// Changes under one weight unit are ignored, so LastBlendUpdate only moves on real
        	// changes and the bake timer can run out.
        	if (Mathf.Abs(lastWeight - shapeWeight) >= 1.0f){
				LastBlendUpdate = Time.time;

				// A write while the baked copy is showing switches back to the skinned renderer so
				// the new weight becomes visible.
				if (!renderer.enabled){
					CachedMeshObject.SetActive(false);
					renderer.enabled = true;
				}

				renderer.SetBlendShapeWeight(shapeIndex, Mathf.Round(shapeWeight));
				LastWeights[deformation.DeformationName] = shapeWeight;
        	}
        }

		// Bakes only after 0.5 s without a write, and only when the baked copy is not already
		// shown.
		if (Time.time - LastBlendUpdate >= 0.5f){

			if (CachedMeshObject == null || !CachedMeshObject.activeSelf){
				var key = string.Empty;
				// The key holds sorted names with rounded weights, such as "|a:37|b:100", so equal
				// poses of the same name set reuse one baked mesh.
				foreach (var deformation in MeshDeformations.OrderBy(d => d.DeformationName).ToArray()){
	        		var shapeWeight = Mathf.Min(100.0f, Mathf.Max(0.0f, deformation.DeformationAmount * 100.0f));
					key += "|" + deformation.DeformationName + ":" + Mathf.RoundToInt(shapeWeight);
				}

				if (BakedMeshCache == null){
					BakedMeshCache = new Dictionary<string, Mesh>();
				}

				Mesh bakedMesh;
				BakedMeshCache.TryGetValue(key, out bakedMesh);

				MeshFilter cachedMeshFilter;
				MeshRenderer cachedMeshRenderer;

				if (CachedMeshObject == null){
					CachedMeshObject = new GameObject();
				
					CachedMeshObject.transform.parent = transform;
					CachedMeshObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					CachedMeshObject.transform.localRotation = Quaternion.identity;
					CachedMeshObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

					cachedMeshFilter = CachedMeshObject.AddComponent<MeshFilter>();
					cachedMeshRenderer = CachedMeshObject.AddComponent<MeshRenderer>();
				} else {
					cachedMeshFilter = CachedMeshObject.GetComponent<MeshFilter>();
					cachedMeshRenderer = CachedMeshObject.GetComponent<MeshRenderer>();
				}

		        // On a miss, the skinned renderer's current pose is baked into a new mesh and
		        // stored for every object that reaches the same key.
		        if (bakedMesh == null) {
					bakedMesh = new Mesh();
					renderer.BakeMesh(bakedMesh);
					BakedMeshCache[key] = bakedMesh;
				}

				cachedMeshFilter.sharedMesh = bakedMesh;
		        // Copies materials, the property block and shadow settings so the baked copy
		        // renders like the skinned one.
		        cachedMeshRenderer.materials = renderer.materials;
		        var materialPropertyBlock = new MaterialPropertyBlock();
		        renderer.GetPropertyBlock(materialPropertyBlock);
		        cachedMeshRenderer.SetPropertyBlock(materialPropertyBlock);
				cachedMeshRenderer.motionVectors = renderer.motionVectors;
				cachedMeshRenderer.receiveShadows = renderer.receiveShadows;
				cachedMeshRenderer.shadowCastingMode = renderer.shadowCastingMode;

				CachedMeshObject.SetActive(true);
				renderer.enabled = false;
			}
		}
	}

	void Update(){
		UpdateBlendShapes();
	}

	/// <summary>
	/// The mesh key uses sorted names only, such as "|a|b". On a cache hit, the shared mesh and its
	/// stored indices are reused and no deltas are computed.
	/// </summary>
	private void StartVertices(){
		var key = string.Empty;
		foreach (var deformation in MeshDeformations.OrderBy(d => d.DeformationName).ToArray()){
			key += "|" + deformation.DeformationName;
		}
		BlendMeshKey = key;

		if (BlendMeshCache == null){
			BlendMeshCache = new Dictionary<string, Mesh>();
		}

		if (BlendShapeIndices == null){
			BlendShapeIndices = new Dictionary<string, int>();
		}

		Mesh cachedMesh;
		BlendMeshCache.TryGetValue(key, out cachedMesh);

		if (cachedMesh != null) {
			MeshFilter.sharedMesh = cachedMesh;
			SkinnedMeshRenderer.sharedMesh = cachedMesh;
			return;
		}

        // Reading MeshFilter.mesh gives this object its own mesh copy, and that copy becomes the
        // shared cached mesh.
        var m = MeshFilter.mesh;  
        var vertices = m.vertices;

        int count = 1;
        foreach (var deformation in MeshDeformations){
        	var delta = new Vector3[m.vertexCount];
        	deformation.ComputeDeformations(vertices, delta);
        	// Each deformation adds one frame at weight 100 that holds its full delta, so weight w
        	// applies w/100 of it. Normal and tangent deltas are zero.
        	m.AddBlendShapeFrame("deformation_" + count, 100.0f, delta, new Vector3[m.vertexCount], new Vector3[m.vertexCount]);
        	count++;
        }

        count = 1;
        // Relies on GetComponents returning the same order as in the first pass, so each count
        // matches the frame added for that deformation.
        foreach (var deformation in MeshDeformations){
        	var shapeIndex = m.GetBlendShapeIndex("deformation_" + count);
        	BlendShapeIndices[key + ":" + deformation.DeformationName] = shapeIndex;
        	count++;
        }

		BlendMeshCache[key] = m;
		SkinnedMeshRenderer.sharedMesh = m;
	}

	void Awake(){
		SkinnedMeshRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
		if (SkinnedMeshRenderer == null) {
			SkinnedMeshRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
		}

		// Reading .material gives this renderer its own material instance; writing the color back
		// leaves it unchanged.
		SkinnedMeshRenderer.material.color = SkinnedMeshRenderer.material.color;

		// Must run after the renderer lookup above, because StartVertices assigns the mesh to it.
		StartVertices();
		LastBlendUpdate = Time.time;
        LastWeights = new Dictionary<string, float>();
	}
}
