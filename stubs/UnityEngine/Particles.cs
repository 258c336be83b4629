// Stands in for the Unity engine: the particle system (Unity 5 settings) and the legacy particle components keep their settings; nothing is simulated.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh }
    public enum ParticleRenderMode { Billboard = 0, Stretch = 3, SortedBillboard = 2, HorizontalBillboard = 4, VerticalBillboard = 5 }

    /// <summary>Play and Stop set isPlaying (until either is called, it follows playOnAwake); Emit has nothing to emit into.</summary>
    public sealed class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float rotation { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }

        bool? m_Playing;
        public bool isPlaying { get { return m_Playing ?? playOnAwake; } }
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Emit(EmitParams emitParams, int count) { }

        /// <summary>
        /// Only stores what is assigned and never advances, unlike Unity, where time moves with
        /// playback while the system plays.
        /// </summary>
        public float time { get; set; }
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float playbackSpeed { get; set; } = 1;
        public float emissionRate { get; set; } = 10;
        public bool enableEmission { get; set; } = true;
        public int maxParticles { get; set; } = 1000;
        public uint randomSeed { get; set; }
        public float gravityModifier { get; set; }
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5;
        public float startRotation { get; set; }
        public float startSize { get; set; } = 1;
        public float startSpeed { get; set; } = 5;
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
        public float cameraVelocityScale { get; set; }
        public float velocityScale { get; set; }
        public float lengthScale { get; set; } = 2;
        public float maxParticleSize { get; set; } = .5f;
    }

    /// <summary>One particle of the legacy particle system.</summary>
    public struct Particle
    {
        public Vector3 position { get; set; }
        public Vector3 velocity { get; set; }
        public float energy { get; set; }
        public float startEnergy { get; set; }
        public float size { get; set; }
        public float rotation { get; set; }
        public float angularVelocity { get; set; }
        public Color color { get; set; }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = .1f;
        public float maxSize { get; set; } = .1f;
        public float minEnergy { get; set; } = 3;
        public float maxEnergy { get; set; } = 3;
        public float minEmission { get; set; } = 50;
        public float maxEmission { get; set; } = 50;
        public float emitterVelocityScale { get; set; } = .05f;
        public Vector3 worldVelocity { get; set; }
        public Vector3 localVelocity { get; set; }
        public Vector3 rndVelocity { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public bool rndRotation { get; set; }
        public float angularVelocity { get; set; }
        public float rndAngularVelocity { get; set; }
        /// <summary>
        /// Keeps whatever array was last assigned and nothing adds to it, whereas Unity's legacy
        /// emitter hands back its live particles here.
        /// </summary>
        public Particle[] particles { get; set; } = new Particle[0];
    }

    public sealed class EllipsoidParticleEmitter : ParticleEmitter { }

    public sealed class ParticleAnimator : Component
    {
        public bool doesAnimateColor { get; set; } = true;
        public Color[] colorAnimation { get; set; } = new Color[5];
        public Vector3 worldRotationAxis { get; set; }
        public Vector3 localRotationAxis { get; set; }
        public float sizeGrow { get; set; }
        public Vector3 rndForce { get; set; }
        public Vector3 force { get; set; }
        public float damping { get; set; } = 1;
        public bool autodestruct { get; set; }
    }

    public sealed class ParticleRenderer : Renderer
    {
        public ParticleRenderMode particleRenderMode { get; set; }
        public float cameraVelocityScale { get; set; }
        public float velocityScale { get; set; }
        public float lengthScale { get; set; } = 2;
        public float maxParticleSize { get; set; } = .25f;
        /// <summary>The game's misspelling of maxParticleSize; the same setting.</summary>
        public float maxPartileSize { get { return maxParticleSize; } set { maxParticleSize = value; } }
        public int uvAnimationXTile { get; set; } = 1;
        public int uvAnimationYTile { get; set; } = 1;
        public float uvAnimationCycles { get; set; } = 1;
        public Rect[] uvTiles { get; set; }
    }
}
