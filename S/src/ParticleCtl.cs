/*
 * Spawns a named effect prefab at a given position and rotation and starts its particle system.
 * The object destroys itself on the first Update in which the system is no longer playing.
 */
using UnityEngine;

public class ParticleCtl : MonoBehaviour {
    /// <summary>
    /// The ParticleSystem is looked up again on every access rather than cached.
    /// </summary>
    public ParticleSystem parSys { get { return GetComponent<ParticleSystem>(); } }
    void Start() {
    }

    void Update() {
        if (!parSys.isPlaying) {
            Destroy(gameObject);
        }
    }

    public static ParticleCtl Create(string particleName, Vector3 position, Vector3 angle) {
        ParticleCtl ctl = Game.Instantiate<ParticleCtl>(Game.EObj(particleName));
        ctl.transform.position = position;
        ctl.transform.localEulerAngles = angle;
        ctl.parSys.Play();
        return ctl;
    }
}
