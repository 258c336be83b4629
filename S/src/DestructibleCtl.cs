/*
 * A breakable jar kept in step over the network. When an object tagged Box enters its trigger, it
 * invokes NetOnTriggerEnter with a time-based seed, and the handler seeds the random generator
 * from it before rolling the outcome from typePool. The roll gives nothing, a coin, a food item or
 * a monster. A monster roll invokes CreateChara with fresh network IDs, and that handler spawns a
 * weakened enemy and removes the jar. Every roll plays a break sound and scatters sprite
 * fragments.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using S.Net;

public class DestructibleCtl : NetWorkBehavior
{
    new Collider collider;
    ColliderCtl colliderCtl;

    public SceneObjCtl sceneObjCtl
    {
        get;
        set;
    }

    protected override void Awake()
    {
        base.Awake();

        if (sceneObjCtl == null)
            sceneObjCtl = GetComponentInParent<SceneObjCtl>();

        collider = GetComponent<Collider>();
        
        // The pool is static, so it is shared by all jars and filled only by the first one to
        // wake.
        if (typePool == null)
        {
            typePool = new ObjectPool<Type>();
            typePool.Add(Type.Empty, 10);
            typePool.Add(Type.Food, 1);
            typePool.Add(Type.Coin, 4);
            typePool.Add(Type.Monster, 5);
        }
    }

    [NetEvent]
    void CreateChara(ArgsInfo info)
    {
        // The arguments must be read in the order they were passed: the seed, then the three IDs.
        GameHelp.SetRanSeed(info.Next<int>());
        int cID = info.Next<int>();
        int netID = info.Next<int>();
        int cMID = info.Next<int>();

        ObjectPool<string> _charaPool = new ObjectPool<string>();
        _charaPool.Add("Slime", 1);
        _charaPool.Add("IceSlime", 5);
        _charaPool.Add("Bat", 5);

        // Spawns on the enemy team at the jar's scene object position, which is why the jar must
        // still exist at this point.
        CharaCtl _chara = BattlePanelCtl.lastBattlePanel.team2.CreateChara(sceneObjCtl.transform.position, _charaPool.GetRandom(false, true).obj, true, string.Empty, 1.0f);
        _chara.transform.localScale *= 0.7f;
        _chara.info.atk *= 0.5f;
        // hp and maxHp are both set to half the old maximum, so the monster starts at full health.
        // For example, 100 becomes 50 and 50.
        _chara.info.hp = _chara.info.maxHp = _chara.info.maxHp * 0.5f;
        // Binds the passed IDs to the character, its AI object and its aimMove, so later network
        // messages with those IDs find these objects.
        NetWorkIDManager.SetIDObject(cID, _chara);
        _chara.ai.netID = _chara.ai.netWorkID = netID;
        NetWorkIDManager.SetIDObject(netID, _chara.ai.constructorObj);
        NetWorkIDManager.SetIDObject(cMID, _chara.aimMove);

        // 25% chance of an extra buff.
        if (GameHelp.RanRate(0.25f))
        {
            MapNodeCtl.CreateDisBuffNoRepeat(_chara);
        }

        Destroy(transform.parent.gameObject);
    }

    [NetEvent]
    void NetOnTriggerEnter(ArgsInfo info)
    {
        // Seeds the generator before any roll, so the outcome and the fragments follow from the
        // passed seed.
        GameHelp.ran = new System.Random(info.Next<int>());

        bool okay = true;
        Type type = typePool.GetRandom(false, true).obj;

        switch(type)
        {
            case Type.Coin:
                ItemCtl.Create(collider.bounds.center, "Coin", 1, string.Empty);
                break;
            case Type.Food:
                ObjectPool<string> _foodPool = new ObjectPool<string>();
                _foodPool.Add("Barbecue", 1);
                _foodPool.Add("Fruit", 5);
                ItemCtl.Create(collider.bounds.center, _foodPool.GetRandom(false, true).obj, 1, string.Empty);
                break;
            case Type.Monster:
                // Keeps the jar alive so CreateChara can still read its position; CreateChara
                // destroys it afterwards.
                okay = false;
                Invoke(CreateChara, GameHelp.timeRanSeed, NetWorkIDManager.GetNewID, NetWorkIDManager.GetNewID, NetWorkIDManager.GetNewID);
                break;
        }

        Game.PlaySound("JarBreak", "ogg", transform.position, 1.0f, GameHelp.Random(1.0f, 1.3f));
        //! 砸碎粒子
        for (int i = 0; i < GameHelp.Random(8, 10); i++)
        {
            // sptList must not be empty.
            Sprite spt = sptList[GameHelp.Random(0, sptList.Count - 1)];
            PartBreakCtl _partBreakCtl = PartBreakCtl.Create(collider.bounds.center, spt);
            _partBreakCtl.transform.localScale = Vector3.one * GameHelp.Random(0.5f, 2.0f);

            Vector3 _power = GameHelp.GetFullAngleNormalizedV3() * GameHelp.Random(0.2f, 3.0f);
            // The vertical part is tripled and made positive, so fragments always burst upward.
            _power.y *= 3;
            _power.y = Mathf.Abs(_power.y);

            F.CreateF(_partBreakCtl.transform, _power, GameHelp.Random(0.5f, 0.75f), false);
        }
        // Destroys the parent as well as this component's own object.
        if (okay)
            Destroy(transform.parent.gameObject);
    }

    public static ObjectPool<Type> typePool;

    void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Box")
            Invoke(NetOnTriggerEnter, SocketHelp.GetTimeStampToSeed());
    }

    public List<Sprite> sptList = new List<Sprite>();

    public enum Type
    {
        Empty,
        Coin,
        Food,
        Monster
    }
}
