/*
 * Tracks whether a ground tile has been completed and swaps its material and mesh to match.
 * Completing a tile switches it to the completed material. It then raycasts for the tiles one unit
 * forward and one unit right and passes each of them a shadow flag. SetShadow leaves the mesh of a
 * completed tile alone. ResetToDefault clears the completed flag and restores the default material
 * and unit scale.
 */
using UnityEngine;

public class GroundPiece : MonoBehaviour
{
	public Transform _transform;

	public Material groundMaterial;
	public Material groundMaterialComplete;
	public Renderer groundRenderer;

	public Transform landTransform;

	public Material groundMaterialNoShadows;
	public GameObject zPrime;

	public MeshFilter groundMesh;
	public Mesh[] landMeshes;

	public bool setShadow;

	bool complete = false;


	GroundPiece worker;

	void OnEnable()
	{

	}

	void OnDisable()
	{

	}

	public void Complete()
	{
		groundRenderer.material = groundMaterialComplete;

		// Completed tiles use the first land mesh. The guard lets tiles with no mesh filter or
		// empty mesh list still change material.
		if(groundMesh != null && landMeshes.Length > 0)
			groundMesh.mesh = landMeshes[0];

		// Set before neighbours are notified. From here on, SetShadow on this piece still records
		// the flag but no longer changes the mesh.
		complete = true;

		TellNeighboursShadow();
	}

	void TellNeighboursShadow()
	{
		GroundPiece neighbour = null;

		// Only the +z and +x neighbours one world unit away are notified, so a tile at (3,0,5)
		// checks (3,0,6) and (4,0,5).
		neighbour = GetPieceInLocation(_transform.position + Vector3.forward);
		if(neighbour != null)
			neighbour.SetShadow(true);


		neighbour = GetPieceInLocation(_transform.position + Vector3.right);
		if(neighbour != null)
			neighbour.SetShadow(true);
	}

	GroundPiece GetPieceInLocation(Vector3 location)
	{
		worker = null;

		RaycastHit hit;
		// Casts straight down from y = 1 for 2 units, so it finds ground-mask colliders between y
		// = 1 and y = -1; trigger colliders count as hits.
		if(Physics.Raycast(new Vector3(location.x, 1, location.z), -Vector3.up, out hit, 2.0f, LM.inst.groundMask, QueryTriggerInteraction.Collide))
		{
			worker = hit.collider.GetComponent<GroundPiece>();
		}
		
		return worker;
	}

	public void ResetToDefault()
	{
		complete = false;

		groundRenderer.material = groundMaterial;

		_transform.localScale = Vector3.one;
	}

	public void ApplyMaterial()
	{
		// Returns early for completed pieces, so a refresh never puts the default material back on
		// a completed tile.
		if(groundRenderer.material == groundMaterialComplete || complete)
			return;
		
		groundRenderer.material = groundMaterial;
	}

	public void SetShadow(bool state)
	{
		setShadow = state;

		if(complete || landMeshes.Length == 0)
			return;

		// True selects the first land mesh and false the second; the flag is stored even when the
		// early return leaves the mesh unchanged.
		if(state)
		{
			groundMesh.mesh = landMeshes[0];
		}
		else
		{
			groundMesh.mesh = landMeshes[1];
		}
	}
}
