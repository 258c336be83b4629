/*
 * Copies a mesh's vertices, UVs, triangles and submesh 0 indices into inspector fields at Start.
 * Every Update then writes them back, so edits to the fields reshape the mesh live.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LogMesh : MonoBehaviour
{
    [Header("网格数据")]
    public Vector3[] vertices;
    public Vector2[] uv;
    public int[] triangles;
    public int[] indices;
    public MeshTopology topology;
    // Start is called before the first frame update
    void Start()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        vertices = mesh.vertices;
        uv = mesh.uv;
        triangles = mesh.triangles;
        indices = mesh.GetIndices(0);
        topology = mesh.GetTopology(0);
    }
    // Update is called once per frame
    void Update()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        // Runs after triangles are set, so for submesh 0 these indices and topology replace the
        // triangle list.
        mesh.SetIndices(indices, topology, 0);
    }
}
