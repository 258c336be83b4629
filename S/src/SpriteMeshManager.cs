/*
 * Draws registered SpriteMeshCtl objects itself each frame with Graphics.DrawMesh. The registry is
 * a static list, and AddMeshCtl skips duplicates. quadMesh lazily builds one shared unit quad.
 * lockState halts drawing, and count mirrors the list size for viewing in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class SpriteMeshManager : MonoBehaviour {

    public bool lockState;

    #region 列表管理

    static List<SpriteMeshCtl> meshCtlList = new List<SpriteMeshCtl>();

    MaterialPropertyBlock materialProperty;

    public Camera camara;
    public int count;

    public static void AddMeshCtl(SpriteMeshCtl meshCtl) {
        if (!meshCtlList.Contains(meshCtl)) {
            meshCtlList.Add(meshCtl);
        }
    }

    public static void RemoveMeshCtl(SpriteMeshCtl meshCtl) {
        meshCtlList.Remove(meshCtl);
    }

    #endregion

    void Awake() {
        materialProperty = new MaterialPropertyBlock();
    }

    static Mesh _quadMesh;

    public static Mesh quadMesh {
        get {
            if (_quadMesh == null) {
                _quadMesh = GetQuadMesh();
            }
            return _quadMesh;
        }
    }

    /// <summary>
    /// Builds a unit quad centred in the xy plane with corners at ±0.5. Its UVs take x and z, and z
    /// is 0 for every vertex. The colour array is left at default values.
    /// </summary>
    public static Mesh GetQuadMesh() {
        Mesh mesh = new Mesh();
        // 生成顶点
        Vector3[] vertexes = new Vector3[4];

        float harfWidth = .5f;
        vertexes[0] = new Vector3(-harfWidth, harfWidth, 0);
        vertexes[1] = new Vector3(harfWidth, harfWidth, 0);
        vertexes[2] = new Vector3(harfWidth, -harfWidth, 0);
        vertexes[3] = new Vector3(-harfWidth, -harfWidth, 0);
        //生成三角形
        int[] triangles = new int[2 * 3];

        // Fans from vertex 0, giving the triangles (0,1,2) and (0,2,3).
        for (int i = 0, vi = 1; i < triangles.Length; i += 3, vi++) {
            triangles[i] = 0;
            triangles[i + 1] = vi;
            triangles[i + 2] = vi + 1;
        }

        mesh.vertices = vertexes;
        mesh.triangles = triangles;
        Vector2[] uvs = new Vector2[vertexes.Length];
        for (int i = 0; i < uvs.Length; i++) {
            uvs[i] = new Vector2(vertexes[i].x, vertexes[i].z);
        }
        mesh.uv = uvs;

        Color[] colors = new Color[uvs.Length];

        mesh.colors = colors;
        return mesh;
    }

    void Update() {
        if (!lockState) {
            for (int i = 0; i < meshCtlList.Count; i++) {
                SpriteMeshCtl ctl = meshCtlList[i];
                // activeSelf checks only the object's own flag, so a control under an inactive
                // parent is still drawn.
                if(ctl.enabled && ctl.gameObject.activeSelf) {
                    int layer = ctl.gameObject.layer;
                    // DrawMesh submits for the current frame only, so this must run every Update;
                    // the null camera draws in every camera, using submesh 0 and the control's own
                    // property block.
                    Graphics.DrawMesh(ctl.realMesh, ctl.matrix4x4, ctl.material, layer, null, 0, ctl.materialPropertyBlock);
                }
            }
        }
        // Updated even while locked.
        count = meshCtlList.Count;
    }

    void FixedUpdate() {
    }

}
