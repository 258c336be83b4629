/*
 * Builds a flat range-indicator mesh under the object and assigns it to the MeshFilter. Renew runs
 * from Awake and from every Update, including edit mode, so field changes show at once unless
 * lockState is set. A nested SectorMeshCreator reuses one Mesh. It fills that mesh either as a
 * rectangle along +x (Line) or as a sector centred on +x (Circle). Vertex colours take the RGB of
 * color. Alpha differs between the origin side and the far side, and IO chooses which side is
 * brighter.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class RangeIndicator : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake before the first Renew; SectorMeshCreator writes its mesh straight into
    /// this filter.
    /// </summary>
    private MeshFilter meshFilter;
    /// <summary>
    /// Created lazily by the creator property, one per indicator.
    /// </summary>
    SectorMeshCreator _creator;

    Transform bind;

    float effectiveAngle;

    /// <summary>
    /// Fraction of alpha used on the dimmer side; with color.a 1 and IORate 0.25, the dim side gets
    /// 0.125 and the bright side 0.5.
    /// </summary>
    public float IORate = 0.25f;

    public TYPE type;
    
    /// <summary>
    /// When false, the origin vertices get the brighter alpha and the outer vertices the dimmer
    /// one; when true, this is reversed.
    /// </summary>
    public bool IO = false;

    public Color color = Color.white;

    /// <summary>
    /// 扇形半径
    /// </summary>
    public float range = 3f;

    /// <summary>
    /// Used only by Line meshes, as the full extent across z.
    /// </summary>
    public float width = 1;

    /// <summary>
    /// 扇形角度
    /// </summary>
    public float angleDegree = 100f;

    /// <summary>
    /// 扇形分格数
    /// </summary>
    private int segments = 10;

    public Mesh mesh {
        get {
            if (meshFilter != null) {
                return meshFilter.mesh;
            }
            return null;
        }
    }
    
    private SectorMeshCreator creator {
        get {
            if (_creator == null) {
                _creator = new SectorMeshCreator(this);
            }
            return _creator;
        }
    }

    /// <summary>
    /// When true, Renew returns at once, so the last built mesh stays in place.
    /// </summary>
    public bool lockState { get; set; }
    
    void Awake() {
        meshFilter = GetComponent<MeshFilter>();
        Renew();
    }

    /// <summary>
    /// Runs from Awake and from every Update, so the mesh is rebuilt each frame.
    /// </summary>
    public void Renew() {
        if (lockState) {
            return;
        }
        //裁剪角度
        if (type == TYPE.Circle) {
            // Limits the sector angle to 1–360 degrees before the segment count is derived from
            // it.
            angleDegree = Mathf.Clamp(angleDegree, 1f, 360f);
            segments = Mathf.CeilToInt(angleDegree * .1f) + 1;
        }
        creator.CreateMesh();
    }

    void Update() {
        Renew();
    }

    private Vector3 convert2World(Vector3 src) {
        return transform.TransformPoint(src);
    }

    /// <summary>
    /// 定义网格类型
    /// </summary>
    public enum TYPE {
        Circle,
        Line,
    }

    /// <summary>
    /// Holds the indicator it belongs to and the single Mesh it refills on each rebuild.
    /// </summary>
    class SectorMeshCreator {
        private RangeIndicator rangeIndicator;
        /// <summary>
        /// Reused and cleared on every build, so a new Mesh is not allocated each frame.
        /// </summary>
        private Mesh mesh = new Mesh();

        public SectorMeshCreator(RangeIndicator rangeIndicator) {
            this.rangeIndicator = rangeIndicator;
        }

        /// <summary>
        /// 绘制网格图
        /// </summary>
        public void CreateMesh() {
            Mesh mesh = null;
            if (rangeIndicator.type == TYPE.Line) {
                mesh = CreateLineMesh();
            } else if (rangeIndicator.type == TYPE.Circle) {
                mesh = CreateCircleMesh();
            }
            if (mesh != null) {
                //改变子对象MeshFilter
                rangeIndicator.meshFilter.mesh = mesh;
            }
        }

        /// <summary>
        /// Range 3 and width 1 give the corners (0,0,0.5), (0,0,-0.5), (3,0,-0.5) and (3,0,0.5).
        /// </summary>
        private Mesh CreateLineMesh() {
            Mesh mesh = this.mesh;
            mesh.Clear();
            // 生成顶点
            Vector3[] vertexes = new Vector3[4];

            float harfWidth = rangeIndicator.width * .5f;
            //起始坐标为挂载类的世界坐标
            vertexes[0] = new Vector3(0, 0, harfWidth);
            vertexes[1] = new Vector3(0, 0, -harfWidth);
            vertexes[2] = new Vector3(rangeIndicator.range, 0, -harfWidth);
            vertexes[3] = new Vector3(rangeIndicator.range, 0, harfWidth);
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
            //UV用顶点xz值来表示，后面通过计算百分比即可
            Vector2[] uvs = new Vector2[vertexes.Length];
            for (int i = 0; i < uvs.Length; i++) {
                uvs[i] = new Vector2(vertexes[i].x, vertexes[i].z);
            }
            mesh.uv = uvs;

            Color[] colors = new Color[uvs.Length];
            for (int i = 0; i < colors.Length; i ++) {
                float a = GetAlpha(rangeIndicator.IO);
                // Vertices 0 and 1 sit at x = 0, so they take the opposite alpha and the colour
                // grades along the length.
                if (i == 0 || i == 1) {
                    a = GetAlpha(!rangeIndicator.IO);
                }
                colors[i] = new Color(rangeIndicator.color.r, rangeIndicator.color.g, rangeIndicator.color.b, a);
            }
            
            mesh.colors = colors;
            return mesh;
        }


        /// <summary>
        /// 生成扇形图
        /// </summary>
        private Mesh CreateCircleMesh() {
            Mesh mesh = this.mesh;
            mesh.Clear();
            // 生成顶点
            Vector3[] vertexes = new Vector3[3 + rangeIndicator.segments - 1];
            //起始坐标为挂载类的世界坐标
            vertexes[0] = new Vector3(0, 0, 0);
            //起始弧度
            float angle = Mathf.Deg2Rad * rangeIndicator.angleDegree; //弧度
            // Starts at +half the angle and steps down, so the rim is symmetric about +x; 100°
            // with 11 segments runs from 50° to -50° in steps of about 9.09°.
            float radian = angle / 2f;
            //每段弧度
            float perRadian = angle / rangeIndicator.segments;
            //周围顶点坐标计算
            for (int i = 1; i < vertexes.Length; i++) {
                vertexes[i] = new Vector3(Mathf.Cos(radian) * rangeIndicator.range, 0, Mathf.Sin(radian) * rangeIndicator.range);
                radian -= perRadian;
            }

            //生成三角形
            int[] triangles = new int[rangeIndicator.segments * 3];

            // Fans from the centre, making one triangle (0, i, i+1) per segment.
            for (int i = 0, vi = 1; i < triangles.Length; i += 3, vi++) {
                triangles[i] = 0;
                triangles[i + 1] = vi;
                triangles[i + 2] = vi + 1;
            }

            mesh.vertices = vertexes;
            mesh.triangles = triangles;

            //UV用顶点xz值来表示，后面通过计算百分比即可
            Vector2[] uvs = new Vector2[vertexes.Length];
            for (int i = 0; i < uvs.Length; i++) {
                uvs[i] = new Vector2(vertexes[i].x, vertexes[i].z);
            }
            mesh.uv = uvs;

            Color[] colors = new Color[uvs.Length];
            for (int i = 0; i < colors.Length; i ++) {
                float a = GetAlpha(rangeIndicator.IO);
                // Only the centre vertex takes the opposite alpha, so alpha grades radially.
                if (i == 0) {
                    a = GetAlpha(!rangeIndicator.IO);
                }
                colors[i] = new Color(rangeIndicator.color.r, rangeIndicator.color.g, rangeIndicator.color.b, a);
            }
            mesh.colors = colors;
            return mesh;
        }

        float GetAlpha(bool IO) {
            // The chosen alpha is halved; for example, color.a 0.8 gives 0.4 on the bright side.
            return (IO ? rangeIndicator.color.a : rangeIndicator.color.a * rangeIndicator.IORate) * .5f;
        }
    }
}
