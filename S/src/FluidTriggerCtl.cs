/*
 * A puddle that acts on characters standing in it. Create lays the fluid prefab flat under objRoot
 * with a random spin, registers it with the current map node and sets a one-second sleep time.
 * OnTriggerStay fires triggerEvent once per collider within limitHeight, and Update clears that
 * memory every sleepTime, so a character standing still is hit about once per interval. During its
 * last second of lifeTime the puddle shrinks, fades and stops its particles, and at zero it is
 * destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(SpriteRenderer))]
public class FluidTriggerCtl : MonoBehaviour
{
    public float lifeTime;
    public EventInfo triggerEvent { get; private set; }
    public EventManager exitEvent { get; set; }
    SpriteRenderer sr;
    Vector3 localScale;
    List<Transform> trsList = new List<Transform>();
    ParticleSystem par;

    void Start()
    {
        // Start runs after Create has set the scale, so the shrink works from the created size.
        localScale = transform.localScale;
    }

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        par = GetComponentInChildren<ParticleSystem>();
    }

    public float sleepTime
    {
        get;
        set;
    }

    public float limitHeight = 0.22f;
    float sleepTimer;

    void Update()
    {
        if (lifeTime < 1.0f)
        {
            // For example, a lifeTime of 0.5 gives three quarters of the scale and an alpha of
            // 0.5.
            transform.localScale = localScale * (lifeTime * 0.5f + 0.5f);
            sr.color = GameHelp.SetAlpha(sr.color, lifeTime);
            if (par != null)
            {
                par.Stop();
            }
        }
        lifeTime -= Game.RealDeltaTime(true);
        if (lifeTime <= 0.0f)
        {
            Destroy(gameObject);
        }
        sleepTimer += Time.deltaTime;
        if(sleepTimer >= sleepTime)
        {
            sleepTimer = 0;
            trsList.Clear();
        }
    }

    void OnTriggerStay(Collider aimCollider)
    {
        if(aimCollider.transform != null && triggerEvent != null)
        {
            // Ignores colliders too far above or below the surface. Transforms already recorded
            // are skipped until the next clear.
            if(Mathf.Abs(aimCollider.transform.position.y - transform.position.y) <= limitHeight && !trsList.Contains(aimCollider.transform))
            {
                CharaCtl _chara = CharaCtl.TransformFindCharaCtl(aimCollider.transform);
                // The nearest point on the collider's bounds to the puddle centre is passed as the
                // hit point.
                Vector3 _point = aimCollider.ClosestPointOnBounds(transform.position);
                if(_chara != null)
                {
                    triggerEvent.Invoke(_point, aimCollider, this, _chara);
                }
                // Non-character colliders are recorded as well, so the lookup runs only once per
                // interval.
                trsList.Add(aimCollider.transform);
            }
        }
    }

    public static FluidTriggerCtl Create(string fluidName, Vector3 position, float size, EventInfo triggerEvent)
    {
        FluidTriggerCtl _fluidTriggerCtl = Game.Instantiate<FluidTriggerCtl>(Game.EObj("Fluid/" + fluidName));

        GameHelp.SetAbsParent(_fluidTriggerCtl.transform, GameManager.objRoot);
        _fluidTriggerCtl.transform.position = position;
        _fluidTriggerCtl.triggerEvent = triggerEvent;
        if(MapNodeCtl.preMapNode != null)
            MapNodeCtl.preMapNode.allObjList.Add(_fluidTriggerCtl.gameObject);
        _fluidTriggerCtl.transform.localScale = Vector3.one * size;
        _fluidTriggerCtl.sleepTime = 1.0f;
        // An x of 270 lays the sprite flat, and the random z varies how it looks.
        _fluidTriggerCtl.transform.localEulerAngles = new Vector3(270, 0, GameHelp.Random(0, 360));

        return _fluidTriggerCtl;
    }
}
