/*
 * Runs a small CPU particle emitter that draws each particle as its own copy of bindMesh through
 * Graphics.DrawMesh. Update emits count particles after Start and again every riringFrequency
 * seconds while draw and launch are set, draws living particles and deletes dead ones together
 * with their meshes. FixedUpdate advances each particle's motion, colour, scale and matrix. Each
 * particle owns its mesh so its vertex colours can fade on their own while sharing one material
 * and property block. CreateParticle stops adding at maxParticleLimit, so emission silently halts
 * at that count.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 限制100粒子，达到这个限制后不再创建新粒子
/// </summary>
public class SerializeParticleSystem : MonoBehaviour
{
    /// <summary>
    /// State of one particle: its transform, per-second rates, lifetime, and the mesh and matrix
    /// that Update passes to DrawMesh.
    /// </summary>
    public class ParticleInfo
    {
        public bool localState;
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 scale;

        public Vector3 addPostion;
        public Vector3 addRotation;
        public Vector3 addScale;

        public float lifeMaxTime;
        public float lifeTimer;
        public float lifeRate;

        public bool living = true;
        public Matrix4x4 matrix4x4;

        public SerializeParticleSystem bind;
        public Color colorStart;
        public Color colorEnd;
        public Color color;
        public Color[] colors;

        public Mesh mesh;

        public ParticleInfo(SerializeParticleSystem bind)
        {
            this.bind = bind;
            Application.targetFrameRate = -1;
        }

        public void Update(float deltaTime)
        {
            position += addPostion * deltaTime;
            rotation += addRotation * deltaTime;
            // lifeRate runs from 0 at birth to about 1 at death and drives the colour lerp and
            // scaleCurve; lifeTimer 0.5 of lifeMaxTime 2 gives 0.25.
            lifeRate = lifeTimer / lifeMaxTime;
            // Dead particles are only flagged here; the emitter's Update destroys their mesh and
            // removes them.
            if (lifeTimer > lifeMaxTime)
            {
                living = false;
                lifeTimer = 0;
            }
            else
            {
                lifeTimer += deltaTime;
            }
            color = Color.Lerp(colorStart, colorEnd, lifeRate);
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = color;
            }

            mesh.colors = colors;
            scale = bind.scale * bind.scaleCurve.Evaluate(lifeRate);
            // Scale is the emitter's scale shaped by scaleCurve at lifeRate, plus addScale growing
            // linearly with age.
            scale += addScale * lifeTimer;

            // Local particles are offset by the emitter transform's current position each step, so
            // they follow it; otherwise position is taken as world space.
            if (this.localState)
            {
                matrix4x4 = Matrix4x4.TRS(
                    position + this.bind.transform.position
                    , Quaternion.Euler(rotation)
                    , scale
                    );
            }
            else
            {
                matrix4x4 = Matrix4x4.TRS(
                position
                , Quaternion.Euler(rotation)
                , scale
                );
            }
        }
    }

    public static readonly float maxParticleLimit = 100;

    public Mesh bindMesh;
    public Material aMaterial;
    public List<ParticleInfo> particleList = new List<ParticleInfo>();
    private float timer;
    public Vector3 position;
    public Vector3 rotation;
    public bool draw = true;
    public bool launch = true;
    [Header("控制每次创建出的数量")]
    public int count = 10;
    private bool autoControl = true;

    private MaterialPropertyBlock materialProperty;

    public Vector3 addPostion;
    public Vector3 addRotation;
    public Vector3 addScale;

    /// <summary>
    /// 多少次数起发射一波
    /// </summary>
    public float riringFrequency = 0.2f;

    /// <summary>
    /// 最小最大生命
    /// </summary>
    public float minLifeTime;
    public float maxLifeTime = 1;

    /// <summary>
    /// 最小最大速度
    /// </summary>
    public float minSpeed;
    public float maxSpeed = 5;

    public Vector3 scale = Vector3.one;
    public AnimationCurve scaleCurve;
    public Color colorStart;
    public Color colorEnd;

    public Mesh NewMesh()
    {
        var mesh = new Mesh();
        if (bindMesh != null)
        {
            // Copying each array gives the particle a separate mesh whose colours change without
            // touching bindMesh.
            mesh.vertices = bindMesh.vertices;
            mesh.colors = bindMesh.colors;
            mesh.bounds = bindMesh.bounds;
            mesh.bindposes = bindMesh.bindposes;
            mesh.boneWeights = bindMesh.boneWeights;
            mesh.normals = bindMesh.normals;
            mesh.uv = bindMesh.uv;
            mesh.uv2 = bindMesh.uv2;
            mesh.uv3 = bindMesh.uv3;
            mesh.uv4 = bindMesh.uv4;
            mesh.triangles = bindMesh.triangles;
            mesh.tangents = bindMesh.tangents;
            // Without source colours, a zero-filled array with one entry per vertex is made so the
            // particle's colour writes have somewhere to go.
            if (mesh.colors.Length == 0)
            {
                mesh.colors = new Color[mesh.vertexCount];
            }
        }
        return mesh;
    }

    private void Start()
    {
        this.materialProperty = new MaterialPropertyBlock();
        if (autoControl)
        {
            for (int i = 0; i < count; i++)
            {
                CreateParticle();
            }
        }
    }

    public ParticleInfo CreateParticle()
    {
        // At the limit creation returns null, so callers must handle null.
        if (particleList.Count >= maxParticleLimit)
        {
            return null;
        }
        var p = new ParticleInfo(this);
        p.position = this.position;
        p.localState = this.localState;
        // Velocity is a random direction drawn from the unit cube, normalized, times a speed in
        // [minSpeed, maxSpeed]; addRotation and addScale give per-axis ranges from minus to plus
        // their value.
        p.addPostion = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * Random.Range(minSpeed, maxSpeed);
        p.addRotation = new Vector3(Random.Range(-1f, 1f) * addRotation.x, Random.Range(-1f, 1f) * addRotation.y, Random.Range(-1f, 1f) * addRotation.z);
        p.addScale = new Vector3(Random.Range(-1f, 1f) * addScale.x, Random.Range(-1f, 1f) * addScale.y, Random.Range(-1f, 1f) * addScale.z);
        p.scale = scale;
        p.colorStart = colorStart;
        p.colorEnd = colorEnd;
        p.lifeMaxTime = Random.Range(minLifeTime, maxLifeTime);
        p.mesh = NewMesh();
        // mesh.colors hands back a copy, which Update fills and assigns back each step.
        p.colors = p.mesh.colors;
        // Update(0) computes the first colour, scale and matrix so the particle can be drawn
        // before FixedUpdate reaches it.
        p.Update(0);
        particleList.Add(p);
        return p;
    }

    /// <summary>
    /// Adds a particle with no mesh, colours or lifetime and without the limit check; the caller
    /// must fill these before FixedUpdate reaches it.
    /// </summary>
    public ParticleInfo CreateEmptyParticle()
    {
        var p = new ParticleInfo(this);
        particleList.Add(p);
        return p;
    }

    public Mesh GetMesh()
    {
        var mesh = new Mesh();
        Vector3[] vertices;
        vertices = new Vector3[4];
        float f = 0.5f;
        vertices[0] = new Vector3(-f, f, 0);
        vertices[1] = new Vector3(f, f, 0);
        vertices[2] = new Vector3(f, -f, 0);
        vertices[3] = new Vector3(-f, -f, 0);
        // The loop writes triangles (0,1,2) and (0,2,3), a fan from vertex 0 that covers the quad.
        var triangles = new int[2 * 3];
        int m = 0;
        int o = 1;
        while (m < triangles.Length)
        {
            triangles[m] = 0;
            triangles[m + 1] = o;
            triangles[m + 2] = o + 1;
            m += 3;
            o += 1;
        }
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        var uvs = new Vector2[vertices.Length];

        for (var n = 0; n < uvs.Length; n++)
        {
            uvs[n] = new Vector2(vertices[n].x, vertices[n].z);
        }
        mesh.uv = uvs;
        var color = new Color[uvs.Length];
        mesh.colors = color;
        return mesh;
    }

    public void FixedUpdate()
    {
        // Inside FixedUpdate Time.deltaTime returns the fixed step, so particles advance at the
        // physics rate, not the draw rate.
        var deltaTime = Time.deltaTime;
        for (int i = 0; i < particleList.Count; i++)
        {
            var p = particleList[i];
            p.Update(deltaTime);
        }
    }

    public bool localState;

    public void Update()
    {
        if (draw)
        {
            if (launch)
            {
                if(autoControl)
                {
                    var deltaTime = Time.deltaTime;
                    // Emission waits until timer exceeds riringFrequency; with 0.2 a burst of
                    // count comes about every 0.2 s plus one frame.
                    if (timer > riringFrequency)
                    {
                        timer = 0;
                        for (int i = 0; i < count; i++)
                        {
                            CreateParticle();
                        }
                    }
                    else
                    {
                        timer += deltaTime;
                    }
                }
            }
            // meshCount is the particle count before this frame's dead particles are removed.
            meshCount = particleList.Count;
            for (int i = 0; i < particleList.Count; i++)
            {
                var p = particleList[i];
                if (p.living)
                {
                    Graphics.DrawMesh(p.mesh
                        , p.matrix4x4
                        , aMaterial
                        , 0
                        , null
                        , 0
                        , materialProperty
                        );
                }
                else
                {
                    Destroy(p.mesh);
                    particleList.RemoveAt(i);
                    // Stepping i back keeps the element that shifted into slot i from being
                    // skipped.
                    i--;
                }
            }
        }
    }

    private Color[] meshColors;
    public int meshCount;

    public static SerializeParticleSystem Create(GameObject bind, bool localState = true)
    {
        // The component is returned so the caller can fill bindMesh, aMaterial and the ranges
        // before its Start emits the first burst.
        var serializeParticleSystem = bind.AddComponent<SerializeParticleSystem>();
        serializeParticleSystem.localState = localState;
        return serializeParticleSystem;
    }
}
