/*
 * Builds one hidden water tile on first access and hands out active clones of it. The tile is a
 * resolution-by-resolution grid mesh made from all-zero heights and sized to the chunk, placed on
 * the water layer with the water material and a one-unit-high box collider. Init must supply the
 * mesh creator and chunk settings before that first access.
 */
using UnityEngine;

public class WaterSolution : MonoBehaviour
{
    private GameObject _waterFragment;
    public int resolution;
    public Material waterMaterial;
    public GameObject waterFragment {
        get {
            if (_waterFragment == null) {
                float[,] empty = new float[resolution, resolution];
                Color[,] colors = new Color[resolution, resolution];
                MeshInformation info = meshCreator.GetStandardClassicalGridMesh(dto.sizeOfChunk, empty, colors);
                _waterFragment = new GameObject("waterPrefab", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
                _waterFragment.layer = LayerConst.GetWaterLayer();
                _waterFragment.GetComponent<MeshFilter>().mesh = info.CreateMesh();
                _waterFragment.GetComponent<MeshRenderer>().material = waterMaterial;
                _waterFragment.GetComponent<BoxCollider>().size = new Vector3(dto.sizeOfChunk, 1, dto.sizeOfChunk);
                _waterFragment.transform.SetParent(transform);
                _waterFragment.SetActive(false);
            }
            return _waterFragment;
        }
    }
    MeshCreator meshCreator;
    ChunkInitDTO dto;

    public void Init(MeshCreator meshCreator, ChunkInitDTO dto)
    {
        this.meshCreator = meshCreator;
        this.dto = dto;
    }

    public GameObject GetWaterFragment()
    {
        var obj = Instantiate(waterFragment);
        obj.SetActive(true);
        return obj;
    }

}
