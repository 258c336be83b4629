/*
 * Turns a sprite into a mesh and matrix pair, in edit mode as well as play. On enable it registers
 * with SpriteMeshManager and builds realMesh as a copy of mesh with the sprite's UVs and one
 * vertex colour. Update compares each public setting and the transform with cached underscore
 * copies and rebuilds only what changed: the mesh, the colours, the sprite UVs or the matrix. The
 * matrix combines position, rotation and scale with the transform and the sprite's size and pivot
 * in world units.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using S.Serialize;

[System.Serializable]
[ExecuteInEditMode]
public class SpriteMeshCtl : MonoBehaviour
{
    MaterialPropertyBlock _materialPropertyBlock;
    public Sprite sprite;
    public Mesh mesh;
    public Material material;
    public Vector3 position;
    public Vector3 rotation;
    public Vector3 scale = Vector3.one;
    public Mesh realMesh { get; set; }
    public Matrix4x4 matrix4x4 { get; set; }
    public MaterialPropertyBlock materialPropertyBlock
    {
        get
        {
            // Created lazily so the block exists whichever of RenewSprite or an outside reader
            // needs it first.
            if (this._materialPropertyBlock == null)
            {
                this._materialPropertyBlock = new MaterialPropertyBlock();
            }
            return _materialPropertyBlock;
        }
        set
        {
            _materialPropertyBlock = value;
        }
    }

    Sprite _sprite;
    Mesh _mesh;
    Vector3 _position;
    Vector3 _rotation;
    Vector3 _scale = Vector3.one;

    Quaternion _trsRotation;
    Vector3 _trsPosition;
    Vector3 _trsScale;

    public Vector3 _sptPosition;
    public Vector3 _sptScale;

    public int order;

    /// <summary>
    /// wasAdd stops OnEnable from registering twice and lets OnDisable unregister only what was
    /// registered.
    /// </summary>
    bool wasAdd;

    private void NewMesh()
    {
        if (this.mesh == null)
        {
            this.mesh = Game.Mesh("Polygon");
        }
        if (this.material == null)
        {
            this.material = Game.Mat("Sprite");
        }
        if (this.realMesh == null)
        {
            this.realMesh = new Mesh();
        }
        else
        {
            // Clearing reuses the existing Mesh object instead of making a new one on every
            // rebuild.
            realMesh.Clear();
        }
        if (this.mesh != null)
        {
            this.realMesh.vertices = mesh.vertices;
            this.realMesh.colors = mesh.colors;
            this.realMesh.bounds = mesh.bounds;
            this.realMesh.bindposes = mesh.bindposes;
            this.realMesh.boneWeights = mesh.boneWeights;
            this.realMesh.normals = mesh.normals;
            this.realMesh.uv = mesh.uv;
            this.realMesh.uv2 = mesh.uv2;
            this.realMesh.uv3 = mesh.uv3;
            this.realMesh.uv4 = mesh.uv4;
            this.realMesh.triangles = mesh.triangles;
            this.realMesh.tangents = mesh.tangents;
            this.RenewSprite();
        }
        RenewColor();
    }

    public Color color = Color.white;
    Color _color = Color.white;

    private void RenewColor()
    {
        if (realMesh == null)
        {
            return;
        }
        // Each vertex gets the same colour, so color tints the whole sprite evenly.
        var colors = new Color[realMesh.vertexCount];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = color;
        }
        realMesh.colors = colors;
    }

    private void OnEnable()
    {
        if (!wasAdd)
        {
            SpriteMeshManager.AddMeshCtl(this);
            NewMesh();
            wasAdd = true;
        }
    }

    private void OnDisable()
    {
        if (wasAdd)
        {
            SpriteMeshManager.RemoveMeshCtl(this);
            wasAdd = false;
        }
    }

    public void RenewSprite()
    {
        if (this._sprite == null)
        {
            this._sprite = this.sprite;
        }
        if (_sprite == null)
        {
            return;
        }
        this.materialPropertyBlock.SetTexture("_MainTex", this._sprite.texture);
        // uv0 is the sprite rect's corner and uv1 its size as texture fractions; a 64x32 rect at
        // (64,0) in a 256x128 texture gives uv0 (0.25,0) and uv1 (0.25,0.25).
        var uv0 = new Vector2(_sprite.textureRect.x / _sprite.texture.width, _sprite.textureRect.y / _sprite.texture.height);
        var uv1 = new Vector2(_sprite.textureRect.width / _sprite.texture.width, _sprite.textureRect.height / _sprite.texture.height);
        var uvList = new List<Vector2>();
        // Corners go bottom-left, top-right, bottom-right, top-left and are handed out cyclically
        // by vertex index, so the mesh's vertex order must follow this pattern.
        uvList.Add(new Vector2(uv0.x, uv0.y));
        uvList.Add(new Vector2(uv0.x + uv1.x, uv0.y + uv1.y));
        uvList.Add(new Vector2(uv0.x + uv1.x, uv0.y));
        uvList.Add(new Vector2(uv0.x, uv0.y + uv1.y));
        // The pivot becomes an offset from the rect centre in rect units with y negated; a centred
        // pivot gives (0,0,0).
        var pivois = new Vector3(sprite.pivot.x / _sprite.textureRect.width - 0.5f, -(sprite.pivot.y / _sprite.textureRect.height - 0.5f), 0);
        var uvs = this.mesh.uv;
        int index = 0;
        for (int i = 0; i < realMesh.vertexCount; i++)
        {
            uvs[i] = uvList[index];
            index++;
            if (index > uvList.Count - 1)
            {
                index = 0;
            }

        }
        realMesh.uv = uvs;
        // Size in world units is the rect size over pixelsPerUnit, e.g. 64x32 at 100 gives
        // (0.64,0.32,1).
        this._sptScale = new Vector3(_sprite.textureRect.width / _sprite.pixelsPerUnit, _sprite.textureRect.height / _sprite.pixelsPerUnit, 1);
        this._sptPosition = GameHelp.Multiply(pivois, this._sptScale);
    }

    private void Update()
    {
        // _mesh starts null, so with mesh set the first Update after OnEnable rebuilds realMesh
        // once more.
        if (this._mesh != this.mesh)
        {
            this._mesh = this.mesh;
            NewMesh();
        }
        var render = false;
        if (_color != color)
        {
            _color = color;
            RenewColor();
        }
        if (this._sprite != this.sprite)
        {
            this._sprite = this.sprite;
            RenewSprite();
            render = true;
        }
        if (this._position != this.position)
        {
            this._position = this.position;
            render = true;
        }
        if (this._rotation != this.rotation)
        {
            this._rotation = this.rotation;
            render = true;
        }
        if (this._scale != this.scale)
        {
            this._scale = this.scale;
            render = true;
        }

        if (this._trsPosition != this.transform.position)
        {
            this._trsPosition = this.transform.position;
            render = true;
        }
        if (this._trsRotation != this.transform.rotation)
        {
            this._trsRotation = this.transform.rotation;
            render = true;
        }
        if (this._trsScale != this.transform.lossyScale)
        {
            this._trsScale = this.transform.lossyScale;
            render = true;
        }

        // In the editor when not playing, the matrix is rebuilt every frame whether or not
        // anything changed.
        if (render || Game.isEditorAndNoPlaying)
        {
            // The transform's Euler angles and rotation are summed before conversion; scale is
            // lossyScale, scale and the sprite's world size combined through GameHelp.Multiply.
            matrix4x4 = Matrix4x4.TRS(position + this.transform.position + _sptPosition
                , Quaternion.Euler(this.transform.eulerAngles + rotation)
                , GameHelp.Multiply(GameHelp.Multiply(this._trsScale, this.scale), this._sptScale)
                );
        }
    }

    private void OnDestroy()
    {
        SpriteMeshManager.RemoveMeshCtl(this);
    }
}
