/*
 * Copies the settings of Unity components (mesh filters, renderers, sprites, particle systems,
 * legacy particle emitters, particles and particle animators) into plain objects that can be
 * turned into bytes and rebuilt. Each info class reads a live component in one constructor and
 * writes its fields back with ReadValue. SerializeBase supplies the byte side: it passes the
 * object, its runtime type and itself as a FieldObjInfo to SerializeHelp.WriteForChose or
 * ReadForChose. A subclass's byte-list constructor fills the fields through the base constructor
 * before its own empty body runs. Nested info objects, such as the renderer info inside the
 * particle system info, are ordinary fields of the outer object.
 */
using UnityEngine;
namespace S.Serialize
{
    using System.Collections.Generic;
    using System.Linq;


    //Ê±éÁî®SerializeBaseÁ≥ª
    public class SerializeBase
    {
        /// <summary>
        /// Leaves every field at its default value. Subclasses whose constructors copy from a
        /// component rely on this constructor.
        /// </summary>
        public SerializeBase()
        {

        }

        /// <summary>
        /// Reads the bytes during construction. In C#, a subclass's field initializers have already
        /// run at this point, but its constructor body has not.
        /// </summary>
        public SerializeBase(List<byte> byteList)
        {
            GetValue(byteList);
        }

        public SerializeBase(byte[] bytes)
        {
            GetValue(bytes);
        }

        public void GetValue(List<byte> byteList)
        {
            // An empty list leaves all fields at their defaults, and the reader is never called.
            if (byteList.Count > 0)
            {
                // GetType() gives the runtime type, so a subclass is read as itself and not as
                // SerializeBase.
                var fi = new SerializeHelp.FieldObjInfo(this, GetType(), this);
                // The list is passed by ref, so the reader can reassign this method's local
                // reference. The caller's variable is unaffected because GetValue takes the list
                // by value.
                SerializeHelp.ReadForChose(ref byteList, fi, SerializeHelp.FindType.Nomal);
            }
        }

        public void GetValue(byte[] bytes)
        {
            // Copies the array into a new list, so nothing the reader does to the list reaches the
            // caller's array.
            GetValue(new List<byte>(bytes));
        }

        public byte[] GetBytes()
        {
            // Starts from an empty list. The writer receives it by ref, and whatever list it
            // leaves there is what ToArray copies out.
            var byteList = new List<byte>();
            var fi = new SerializeHelp.FieldObjInfo(this, GetType(), this);
            SerializeHelp.WriteForChose(ref byteList, fi, SerializeHelp.FindType.Nomal);

            return byteList.ToArray();
        }
    }

    public class SerializeMeshFilterInfo : SerializeBase
    {
        public Mesh mesh;
        public SerializeMeshFilterInfo()
        {

        }

        public SerializeMeshFilterInfo(List<byte> byteList)
            : base(byteList)
        {

        }

        public SerializeMeshFilterInfo(MeshFilter filter)
        {
            // Stores the shared mesh reference, not a copy, so ReadValue puts back the same mesh
            // asset.
            mesh = filter.sharedMesh;
        }

        public void ReadValue(MeshFilter filter)
        {
            filter.sharedMesh = mesh;
        }
    }

    public class SerializeRendererInfo : SerializeBase
    {
        public int lightmapIndex;
        public Vector4 lightmapScaleOffset;
        public Material material;
        public Material[] materials;
        public Transform probeAnchor;
        public int realtimeLightmapIndex;
        public Vector4 realtimeLightmapScaleOffset;
        public bool receiveShadows;
        /// <summary>
        /// Both enum-backed settings are kept as int and cast back to their Rendering enums in
        /// ReadValue.
        /// </summary>
        public int reflectionProbeUsage;
        public int shadowCastingMode;
        public int sortingLayerID;
        public int sortingOrder;
        public bool useLightProbes;

        /// <summary>
        /// Takes sharedMaterial and sharedMaterials, so the captured values are references to the
        /// assets themselves.
        /// </summary>
        public SerializeRendererInfo(Renderer render)
        {
            lightmapIndex = render.lightmapIndex;
            lightmapScaleOffset = render.lightmapScaleOffset;
            material = render.sharedMaterial;
            materials = render.sharedMaterials;
            probeAnchor = render.probeAnchor;
            realtimeLightmapIndex = render.realtimeLightmapIndex;
            realtimeLightmapScaleOffset = render.realtimeLightmapScaleOffset;
            receiveShadows = render.receiveShadows;
            reflectionProbeUsage = (int)render.reflectionProbeUsage;
            shadowCastingMode = (int)render.shadowCastingMode;
            sortingLayerID = render.sortingLayerID;
            sortingOrder = render.sortingOrder;
            useLightProbes = render.useLightProbes;
        }

        public SerializeRendererInfo()
        {

        }

        public SerializeRendererInfo(List<byte> byteList)
            : base(byteList)
        {

        }

        /// <summary>
        /// Writes every captured field onto the given renderer. The skinned and particle subclasses
        /// call this before applying their own fields.
        /// </summary>
        public void ReadValue(Renderer render)
        {
            render.lightmapIndex = lightmapIndex;
            render.lightmapScaleOffset = lightmapScaleOffset;
            render.material = material;
            // Assigned after material, so the captured array decides the renderer's final material
            // list.
            render.materials = materials;
            render.probeAnchor = probeAnchor;
            render.realtimeLightmapIndex = realtimeLightmapIndex;
            render.realtimeLightmapScaleOffset = realtimeLightmapScaleOffset;
            render.receiveShadows = receiveShadows;
            render.reflectionProbeUsage = (UnityEngine.Rendering.ReflectionProbeUsage)reflectionProbeUsage;
            render.shadowCastingMode = (UnityEngine.Rendering.ShadowCastingMode)shadowCastingMode;
            render.useLightProbes = useLightProbes;
            render.sortingLayerID = sortingLayerID;
            render.sortingOrder = sortingOrder;
        }
    }

    /// <summary>
    /// Adds no fields of its own; every constructor forwards to the general renderer capture.
    /// </summary>
    public class SerializeMeshRendererInfo : SerializeRendererInfo
    {
        public SerializeMeshRendererInfo()
        {

        }

        public SerializeMeshRendererInfo(List<byte> byteList)
            : base(byteList)
        {

        }

        public SerializeMeshRendererInfo(MeshRenderer render)
            : base(render)
        {

        }
    }

    public class SerializeSpriteInfo : SerializeBase
    {
        public byte[] textureArray;
        public Vector2 pivot;
        public float pixelsPerUnit;

        public SerializeSpriteInfo()
        {

        }

        public SerializeSpriteInfo(List<byte> byteList)
            : base(byteList)
        {

        }

        /// <summary>
        /// Copies only pivot and pixelsPerUnit. textureArray is not filled by this constructor.
        /// </summary>
        public SerializeSpriteInfo(Sprite sprite)
        {
            pivot = sprite.pivot;
            pixelsPerUnit = sprite.pixelsPerUnit;
        }

        /// <summary>
        /// Fills the fields from a raw byte array through SerializeBase.
        /// </summary>
        public SerializeSpriteInfo(byte[] bytes)
            : base(bytes)
        {
            
        }
    }

    public class SerializeSpriteRendererInfo : SerializeBase
    {
        public int sortingLayerID;
        public int sortingOrder;
        public Sprite sprite;
        public Material sharedMaterial;

        public SerializeSpriteRendererInfo()
        {

        }

        public SerializeSpriteRendererInfo(List<byte> byteList)
            : base(byteList)
        {

        }

        /// <summary>
        /// Keeps references to the sprite and the shared material instead of copying them.
        /// </summary>
        public SerializeSpriteRendererInfo(SpriteRenderer render)
        {
            sprite = render.sprite;
            sortingOrder = render.sortingOrder;
            sortingLayerID = render.sortingLayerID;
            sharedMaterial = render.sharedMaterial;
        }

        public void ReadValue(SpriteRenderer render)
        {
            render.sortingLayerID = sortingLayerID;
            render.sortingOrder = sortingOrder;
            render.sprite = sprite;
            render.sharedMaterial = sharedMaterial;
        }
    }

    public class SerializeSkinnedMeshRendererInfo : SerializeRendererInfo
    {
        public Transform[] bones;
        public SkinQuality quality;
        public Transform rootBone;
        public bool updateWhenOffscreen;

        public SerializeSkinnedMeshRendererInfo()
        {

        }

        public SerializeSkinnedMeshRendererInfo(List<byte> byteList)
            : base(byteList)
        {

        }

        /// <summary>
        /// base(render) first copies the shared renderer settings; the body then adds the skinning
        /// fields.
        /// </summary>
        public SerializeSkinnedMeshRendererInfo(SkinnedMeshRenderer render)
            :base(render)
        {
            // The bones array is stored as returned by the renderer, and ReadValue assigns the
            // same array back.
            bones = render.bones;
            quality = render.quality;
            rootBone = render.rootBone;
            updateWhenOffscreen = render.updateWhenOffscreen;
        }

        /// <summary>
        /// Shared renderer settings are applied before bones, quality, root bone and offscreen
        /// updating.
        /// </summary>
        public void ReadValue(SkinnedMeshRenderer render)
        {
            base.ReadValue(render);
            render.bones = bones;
            render.quality = quality;
            render.rootBone = rootBone;
            render.updateWhenOffscreen = updateWhenOffscreen;
        }
    }

    public class SerializeParticleSystemRendererInfo : SerializeRendererInfo
    {
        public float cameraVelocityScale;
        public float lengthScale;
        public float maxParticleSize;
        public Mesh mesh;
        public ParticleSystemRenderMode renderMode;
        public float velocityScale;

        public SerializeParticleSystemRendererInfo()
        {

        }

        public SerializeParticleSystemRendererInfo(List<byte> byteList)
            : base(byteList)
        {

        }

        /// <summary>
        /// The base constructor captures the common renderer settings before the particle-specific
        /// ones are read.
        /// </summary>
        public SerializeParticleSystemRendererInfo(ParticleSystemRenderer render)
            : base(render)
        {
            cameraVelocityScale = render.cameraVelocityScale;
            lengthScale = render.lengthScale;
            maxParticleSize = render.maxParticleSize;
            mesh = render.mesh;
            renderMode = render.renderMode;
            velocityScale = render.velocityScale;
        }

        public void ReadValue(ParticleSystemRenderer render)
        {
            // Common renderer settings go first, then the render mode, mesh and scale values.
            base.ReadValue(render);
            render.cameraVelocityScale = cameraVelocityScale;
            render.lengthScale = lengthScale;
            render.maxParticleSize = maxParticleSize;
            render.mesh = mesh;
            render.renderMode = renderMode;
            render.velocityScale = velocityScale;
        }
    }

    public class SerializeParticleSystemInfo : SerializeBase
    {
        /// <summary>
        /// Holds the settings of the ParticleSystemRenderer on the same GameObject, so one object
        /// restores both components.
        /// </summary>
        public SerializeParticleSystemRendererInfo renderInfo;
        public float emissionRate;
        public bool enableEmission;
        public float gravityModifier;
        public bool loop;
        public int maxParticles;
        public float playbackSpeed;
        public bool playOnAwake;
        public uint randomSeed;
        public ParticleSystemSimulationSpace simulationSpace;
        public Color startColor;
        public float startDelay;
        public float startLifetime;
        public float startRotation;
        public float startSize;
        public float startSpeed;
        public float time;

        public SerializeParticleSystemInfo(ParticleSystem ps)
        {
            // Looks up the renderer with GetComponent on the particle system's GameObject.
            var renderer = ps.GetComponent<ParticleSystemRenderer>();
            renderInfo = new SerializeParticleSystemRendererInfo(renderer);
            emissionRate = ps.emissionRate;
            enableEmission = ps.enableEmission;
            gravityModifier = ps.gravityModifier;
            loop = ps.loop;
            maxParticles = ps.maxParticles;
            playbackSpeed = ps.playbackSpeed;
            playOnAwake = ps.playOnAwake;
            randomSeed = ps.randomSeed;
            simulationSpace = ps.simulationSpace;
            startColor = ps.startColor;
            startDelay = ps.startDelay;
            startLifetime = ps.startLifetime;
            startRotation = ps.startRotation;
            startSize = ps.startSize;
            startSpeed = ps.startSpeed;
            time = ps.time;
        }

        public SerializeParticleSystemInfo()
        {

        }

        public SerializeParticleSystemInfo(List<byte> byteList)
            : base(byteList)
        {

        }

        /// <summary>
        /// Requires renderInfo to be non-null, as the component constructor leaves it. The renderer
        /// is restored before the system's own settings.
        /// </summary>
        public void ReadValue(ParticleSystem ps)
        {
            var renderer = ps.GetComponent<ParticleSystemRenderer>();
            renderInfo.ReadValue(renderer);
            ps.emissionRate = emissionRate;
            ps.enableEmission = enableEmission;
            ps.gravityModifier = gravityModifier;
            ps.loop = loop;
            ps.maxParticles = maxParticles;
            ps.playbackSpeed = playbackSpeed;
            ps.playOnAwake = playOnAwake;
            ps.randomSeed = randomSeed;
            ps.simulationSpace = simulationSpace;
            ps.startColor = startColor;
            ps.startDelay = startDelay;
            ps.startLifetime = startLifetime;
            ps.startRotation = startRotation;
            ps.startSize = startSize;
            ps.startSpeed = startSpeed;
            ps.time = time;
        }
    }

    public class SerializeParticleInfo : SerializeBase
    {
        public float angularVelocity;
        public Color color;
        public float energy;
        public Vector3 position;
        public float rotation;
        public float size;
        public float startEnergy;
        public Vector3 velocity;

        public SerializeParticleInfo()
        {

        }

        /// <summary>
        /// Takes the particle by value and copies its eight fields.
        /// </summary>
        public SerializeParticleInfo(Particle particle)
        {
            angularVelocity = particle.angularVelocity;
            color = particle.color;
            energy = particle.energy;
            position = particle.position;
            rotation = particle.rotation;
            size = particle.size;
            startEnergy = particle.startEnergy;
            velocity = particle.velocity;
        }

        /// <summary>
        /// Takes the particle by ref, so the assignments land on the caller's variable even though
        /// Particle is a value type.
        /// </summary>
        public void ReadValue(ref Particle particle)
        {
            particle.angularVelocity = angularVelocity;
            particle.color = color;
            particle.energy = energy;
            particle.position = position;
            particle.rotation = rotation;
            particle.size = size;
            particle.startEnergy = startEnergy;
            particle.velocity = velocity;
        }

        /// <summary>
        /// Sets the same eight fields as ReadValue, but on a fresh default particle, which the
        /// emitter uses to rebuild its array.
        /// </summary>
        public Particle NewParticle()
        {
            var particle = new Particle();
            particle.angularVelocity = angularVelocity;
            particle.color = color;
            particle.energy = energy;
            particle.position = position;
            particle.rotation = rotation;
            particle.size = size;
            particle.startEnergy = startEnergy;
            particle.velocity = velocity;
            return particle;
        }
    }

    public class SerializeEllipsoidParticleEmitterInfo : SerializeBase
    {
        public float angularVelocity;
        public bool emit;
        public float emitterVelocityScale;
        public Vector3 localVelocity;
        public float maxEmission;
        public float maxEnergy;
        public float maxSize;
        public float minEmission;
        public float minEnergy;
        public float minSize;
        /// <summary>
        /// One entry per particle captured from the emitter, in the emitter's order.
        /// </summary>
        public SerializeParticleInfo[] particles;
        public float rndAngularVelocity;
        public bool rndRotation;
        public Vector3 rndVelocity;
        public bool useWorldSpace;
        public Vector3 worldVelocity;

        public SerializeEllipsoidParticleEmitterInfo()
        {

        }

        public SerializeEllipsoidParticleEmitterInfo(EllipsoidParticleEmitter epe)
        {
            angularVelocity = epe.angularVelocity;
            emit = epe.emit;
            emitterVelocityScale = epe.emitterVelocityScale;
            localVelocity = epe.localVelocity;
            maxEmission = epe.maxEmission;
            maxEnergy = epe.maxEnergy;
            maxSize = epe.maxSize;
            minEmission = epe.minEmission;
            minEnergy = epe.minEnergy;
            minSize = epe.minSize;
            // Builds one info per current particle in index order. An emitter with no particles
            // gives an empty array.
            particles = new SerializeParticleInfo[epe.particles.Length];
            for(int i = 0;i<epe.particles.Length;i++)
            {
                particles[i] = new SerializeParticleInfo(epe.particles[i]);
            }
            rndAngularVelocity = epe.rndAngularVelocity;
            rndRotation = epe.rndRotation;
            rndVelocity = epe.rndVelocity;
            useWorldSpace = epe.useWorldSpace;
            worldVelocity = epe.worldVelocity;
        }

        public SerializeEllipsoidParticleEmitterInfo(List<byte> byteList)
            : base(byteList)
        {
            
        }

        public void ReadValue(EllipsoidParticleEmitter epe)
        {
            epe.angularVelocity = angularVelocity;
            epe.emit = emit;
            epe.emitterVelocityScale = emitterVelocityScale;
            epe.localVelocity = localVelocity;
            epe.maxEmission = maxEmission;
            epe.maxEnergy = maxEnergy;
            epe.maxSize = maxSize;
            epe.minEmission = minEmission;
            epe.minEnergy = minEnergy;
            epe.minSize = minSize;
            // Rebuilds a whole Particle array from the stored infos and assigns it in one step. An
            // empty array leaves the emitter with no particles, and particles must be non-null.
            var sParticles = new Particle[particles.Length];
            for (int i = 0; i < particles.Length; i++)
            {
                sParticles[i] = particles[i].NewParticle();
            }
            epe.particles = sParticles;
            epe.rndAngularVelocity = rndAngularVelocity;
            epe.rndRotation = rndRotation;
            epe.rndVelocity = rndVelocity;
            epe.useWorldSpace = useWorldSpace;
            epe.worldVelocity = worldVelocity;
        }
    }

    public class SerializeParticleAnimatorInfo : SerializeBase
    {
        public bool doesAnimateColor;
        public Color[] colorAnimation;
        public Vector3 worldRotationAxis;
        public Vector3 localRotationAxis;
        public float sizeGrow;
        public Vector3 rndForce;
        public Vector3 force;
        public float damping;
        public bool autodestruct;

        public SerializeParticleAnimatorInfo()
        {

        }

        public SerializeParticleAnimatorInfo(List<byte> byteList)
            : base(byteList)
        {

        }

        public SerializeParticleAnimatorInfo(ParticleAnimator ani)
        {
            autodestruct = ani.autodestruct;
            // The colour array reference is kept as returned; ReadValue assigns the same array
            // back.
            colorAnimation = ani.colorAnimation;
            damping = ani.damping;
            doesAnimateColor = ani.doesAnimateColor;
            force = ani.force;
            localRotationAxis = ani.localRotationAxis;
            rndForce = ani.rndForce;
            sizeGrow = ani.sizeGrow;
            worldRotationAxis = ani.worldRotationAxis;
        }

        public void ReadValue(ParticleAnimator ani)
        {
            ani.autodestruct = autodestruct;
            ani.colorAnimation = colorAnimation;
            ani.damping = damping;
            ani.doesAnimateColor = doesAnimateColor;
            ani.force = force;
            ani.localRotationAxis = localRotationAxis;
            ani.rndForce = rndForce;
            ani.sizeGrow = sizeGrow;
            ani.worldRotationAxis = worldRotationAxis;
        }
    }
}
