/*
 * Each instance is one room icon on the map panel. When it is created it rolls its waves of
 * enemies from a small weighted pool, based on its type and the floor. Build moves the players
 * into a new scene through SwapScene and fills the room by type. Combat rooms spawn each wave
 * through networked events: NetCreateCharaGroup schedules one NetCreateChara per enemy, and
 * clearing team 2 either starts the next wave or closes the node, drops chests and opens a portal.
 * The portal's collider reopens the map. Those handlers act on the static preMapNode, and Update
 * animates every icon's alpha and layout each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public partial class MapNodeCtl : NetWorkBehavior, IPointerClickHandler, IPointerDownHandler
{
    /// <summary>
    /// Room kinds. The member name is turned into a string to load the "RoomUIPar/" light effect
    /// and the "Icon/Room@" sprite, so renaming a member changes which assets are loaded.
    /// </summary>
    public enum Type
    {
        Monster,
        Peace,
        Boss,
        Challenge, 
        Altar, 
        Start, 
        Elite,
        Treasure,
        Task,
        CompanionOrRobbers,
        Dissimilation,
        NPC,
        UnDmg,
        Time,
        Large,
    }

    /// <summary>
    /// Display data for one node. msg is written into the map panel's text while this node is the
    /// focused entry of its group (see Update).
    /// </summary>
    public class Info
    {
        public Type type;
        public Color color;
        public string name = string.Empty;
        public string msg = string.Empty;
        /// <summary>
        /// Picks the message text and tint by type in one if/else chain. Monster clears msg, and
        /// Challenge, Start and any type with no branch keep the empty default.
        /// </summary>
        public Info(string name, Type type)
        {
            this.name = name;
            this.type = type;
            if (this.type == Type.Monster)
            {
                msg = string.Empty;
                color = new Color(1f, 1f, 1f);
            }
            else if (this.type == Type.Peace)
            {
                msg = "<color=#66FF33>商店</color>\r\n可以购买到各式道具！";
                color = new Color(0.4f, 1f, 0.2f);
            }
            else if (this.type == Type.Boss)
            {
                msg = "<color=#FF20FF>BOSS</color>\r\n打败BOSS才能通往下一层！";
                color = new Color(1f, 0.2f, 0);
            }
            else if (this.type == Type.Challenge)
            {
                color = new Color(0, 1f, 1f);
            }
            else if (this.type == Type.Altar)
            {
                msg = "<color=#FF20FF>祭坛</color>\r\n用鲜血和恶魔交易";
                color = new Color(1f, 0f, 0);
            }
            else if (this.type == Type.Start)
            {
                color = new Color(0.5f, 1f, 0f);
            }
            else if (this.type == Type.Treasure)
            {
                msg = "<color=#FFA066>黄金宝箱</color>\r\n里面至少拥有一件装备，以及常备道具！";
                color = new Color(1f, 0.7f, 0.3f);
            }
            else if (this.type == Type.Elite)
            {
                msg = " <color=#FFFF50>[精英]</color> \r\n<color=#FFFF50> [危险度★★]</color>\r\n怪物拥有双倍的血量，杀光敌人必然获取一个<color=#60FF66>[普通宝箱]</color>！";
                color = new Color(1f, 0.5f, 0.1f);
            }
            else if (this.type == Type.Dissimilation)
            {
                msg = "<color=#FFFF50>[异化]</color>\r\n<color=#FF2020> [危险度★★★★★]</color>\r\n怪物拥有相当数量的异化效果，杀光敌人必然获取一个<color=#FFA066>[黄金宝箱]</color>！";
                color = new Color(1f, 0.7f, 0.3f);
            }
            else if (this.type == Type.Large)
            {
                msg = " <color=#FFFF50>[量化]</color> \r\n<color=#FF8050> [危险度★★★]</color>\r\n怪物的数量更加庞大，杀光敌人必然获取一个<color=#60FF66>[普通宝箱]</color>！";
                color = new Color(1f, 0.7f, 0.3f);
            }
            else if (this.type == Type.UnDmg)
            {
                msg = "<color=#FFFF50>[无伤]</color> \r\n<color=#8FF050> [危险度★]</color><color=#FFF050> [挑战难度★★★]</color>\r\n挑战内容：请保证你不要受到任何伤害，若挑战成功则获取一个<color=#60FF66>[普通宝箱]</color>！";
                color = new Color(1f, 0.3f, 0.3f);
            }
            else if (this.type == Type.Time)
            {
                msg = "<color=#FFFF50>[限时]</color>\r\n<color=#8FF050> [危险度★]</color><color=#FFF050> [挑战难度★★]</color>\r\n挑战内容：在限定时间内杀死所有敌人，若挑战成功则获取一个<color=#60FF66>[普通宝箱]</color>！";
                color = new Color(1f, 0.7f, 0.3f);
            }
            else if (this.type == Type.NPC)
            {
                msg = "<color=#FF00FF>未知的角色:</color>\r\n你可能遭遇强盗，冒险者亦或是其他角色！";
                color = new Color(0.4f, 1f, 0.2f);
            }
            else if (this.type == Type.Task)
            {
                msg = "<color=#FF00FF>任务:</color> \r\n去帮助有需要的人吧，他们会给予你相应的回报！";
                color = new Color(0.4f, 1f, 0.2f);
            }
            else
            {
                color = new Color(1f, 1f, 1f);
            }
            color = new Color(1f, 1f, 1f);
        }
    }
    /// <summary>
    /// One distinct enemy name in a wave and how many times it appears. The sprite is looked up
    /// again on every read of the property.
    /// </summary>
    public class EnemyInfo
    {
        public string name;
        public int count = 1;
        public EnemyInfo(string name)
        {
            this.name = name;
        }
        public Sprite sprite
        {
            get
            {
                return Game.Spt("Icon/Chara@"+name);
            }
        }
    }
    /// <summary>
    /// One wave of enemies. enemyStrList has one entry per enemy to spawn, with repeats, and
    /// enemyInfoList condenses it by name. disCount is how many dissimilation buffs NetCreateChara
    /// hands out once the last enemy of the wave exists. createEvent runs on each spawned
    /// character.
    /// </summary>
    public class EnemyGroup
    {
        public EventInfo createEvent;
        public float maxPoint;
        public int disCount;
        public List<string> enemyStrList = new List<string>();
        public List<EnemyInfo> enemyInfoList = new List<EnemyInfo>();
        public EnemyGroup(float maxPoint = 0,ObjectPool<string> pool = null,bool boss = false,EventInfo createEvent = null
            ,int disCount = 0)
        {
            this.disCount = disCount;
            this.maxPoint = maxPoint;
            this.createEvent = createEvent;
            // A zero budget leaves both lists empty and never touches pool, which is how sumGroup
            // can be built with no arguments.
            if(maxPoint == 0)
            {
                return;
            }
            if(boss)
            {
                enemyStrList = SelectBossList(maxPoint);
            }
            else
            {
                // disCount goes by ref so the buffs rolled inside SelectCharaList add to whatever
                // count the caller passed in.
                enemyStrList = SelectCharaList(maxPoint,pool,ref this.disCount);
            }

            RenewInfoList();
        }
        /// <summary>
        /// Counts repeats by name. For example, ["A","B","A"] gives A×2 and B×1. It adds to
        /// existing entries, so the totals are right only when enemyInfoList starts empty, as it
        /// does in the constructor.
        /// </summary>
        void RenewInfoList()
        {
            enemyStrList.For((name,i) =>
            {
                int index = enemyInfoList.FindIndex(e => e.name == name);
                if (index == -1)
                {
                    enemyInfoList.Add(new EnemyInfo(name));
                }
                else
                {
                    enemyInfoList[index].count++;
                }
                return true;
            });
        }
    }
    /// <summary>
    /// pubAllObjList is shared by every node and is destroyed on each SwapScene. allObjList belongs
    /// to this node: it is hidden when the players leave and shown again when they return.
    /// </summary>
    public static List<GameObject> pubAllObjList = new List<GameObject>();
    public List<GameObject> allObjList = new List<GameObject>();

    EventManager closeEventManager = new EventManager();

    /// <summary>
    /// Selling platforms created by CreatePeaceRoom.
    /// </summary>
    List<ItemCtl> itemList = new List<ItemCtl>();

    MapPanelCtl.MapNodeGroup group {get;set;}
    public MapNodeCtl.Info info;
    /// <summary>
    /// Position of this node in group.list. It is set in Create and used by Update for layout and
    /// for focus.
    /// </summary>
    public int index;
    public int depth { get; set; }
    public Polygon2D.Point id;

    RectTransform rectTrs;

    bool _active;

    EffectCtl lightCtl;
    public static EffectCtl lastSummonCircle;

    /// <summary>
    /// Set by CloseNode once the room has been cleared.
    /// </summary>
    public bool closeNode;
    float createCharaPointRate = 1;
    bool wasCreateChara;
    /// <summary>
    /// Cleared at the end of SwapScene.
    /// </summary>
    bool wasLock;
    /// <summary>
    /// Index into enemyGroupList of the wave being spawned or fought. The clear handler advances
    /// it.
    /// </summary>
    int createCharaCount;
    /// <summary>
    /// Makes sure the scene decoration is created only once per node, even if the node is
    /// revisited.
    /// </summary>
    bool wasCreateSceneObj;
    bool toDestroy;
    /// <summary>
    /// Per-node weighted pool of three enemy names, filled by RenewEnemyPool before the waves are
    /// rolled.
    /// </summary>
    ObjectPool<string> pool = new ObjectPool<string>();
    /// <summary>
    /// Set when the first wave is triggered. After that, the active setter and ActiveIcon ignore
    /// calls, so the node's look is frozen.
    /// </summary>
    bool wasTrigger;
    /// <summary>
    /// After the first Build, later calls only swap in an empty room with a portal.
    /// </summary>
    bool wasBuild;
    /// <summary>
    /// Set when the timed challenge's countdown reaches zero. It withholds the Time room's chest.
    /// </summary>
    bool timeUp;
    public Image ground { get; private set; }
    public Text text { get; private set; }
    public Image icon { get; private set; }

    /// <summary>
    /// The prefab must have children named "Icon" and "Text". Without them Find returns null and
    /// the GetComponent call throws.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        rectTrs = GetComponent<RectTransform>();
        ground = GetComponent<Image>();
        icon = transform.Find("Icon").GetComponent<Image>();
        text = transform.Find("Text").GetComponent<Text>();
    }
    TaskLabelCtl taskLabelCtl;
    /// <summary>
    /// Hides the inherited Object.name, so assigning it in Create stores the type name in this
    /// field and leaves the GameObject's own name unchanged.
    /// </summary>
    public new string name;
    object objInfo;
    /// <summary>
    /// The setter copies only the alpha into the icon, so the RGB set from info.color or white
    /// stays, and Update's lerp toward aimColor only fades the icon.
    /// </summary>
    public Color color
    {
        get
        {
            return icon.color;
        }
        set
        {
            icon.color = icon.color.SetAlpha(value.a);
        }
    }
    /// <summary>
    /// Ignored once the node has been triggered. Switching from inactive to active spawns a fresh
    /// light effect for the type. Active icons are fully opaque and inactive ones are at half
    /// alpha.
    /// </summary>
    public bool active
    {
        get
        {
            return _active;
        }
        set
        {
            if(wasTrigger)
            {
                return;
            }
            if (value && info != null && _active == false)
            {
                lightCtl = EffectCtl.Create(transform, Vector3.zero, "RoomUIPar/" + info.type.ToString(), 0);
            }
            _active = value;
            if (_active)
            {
                color = color.SetAlpha(1);
            }
            else
            {
                color = color.SetAlpha(0.5f);
            }
        }
    }
    /// <summary>
    /// Puts back the normal sprite and type tint unless the node has already been triggered.
    /// </summary>
    void ActiveIcon()
    {
        if (wasTrigger)
        {
            return;
        }
        icon.sprite = Game.Spt("Icon/Room@" + info.type.ToString());
        icon.color = info.color;
    }
    /// <summary>
    /// Uses the sprite variant with a "2" suffix in white. CloseNode and the chest-open handler use
    /// it to mark a finished room.
    /// </summary>
    public void ActiveIconShadow()
    {
        icon.sprite = Game.Spt("Icon/Room@" + info.type.ToString() + "2");
        icon.color = Color.white;
    }
    public void ActiveNode()
    {
        active = true;
    }
    //显示传送阵，销毁
    public static void CreatePortal()
    {
        if(SceneCtl.lastSceneCtl == null)
        {
            return;
        }
        if(lastSummonCircle != null)
        {
            Destroy(lastSummonCircle.gameObject);
        }
        lastSummonCircle = EffectCtl.Create(SceneCtl.lastSceneCtl.portalPos.transform.position, "ParSys/Portal");
        if (GameManager.isServer || GameManager.isStandaloneMode)
        {
            // The box is 1.86×2.4×0.15, raised 1.2 above the portal and parented to it, with an
            // effectively unlimited lifetime. It checks only on enter.
            var shapeCollider = ColliderCtl.Create
                (lastSummonCircle.transform.position + Vector3.up * 1.2f, new Vector3(1.86f, 2.4f, 0.15f),
               new EventInfo(e =>
               {
                   // The entering character arrives as invoke parameter 3. Only team-1 characters
                   // that are not summoned units reopen the map.
                   CharaCtl chara = e.GetInvokeParams<CharaCtl>(3);
                   if(chara.info.team == 1 && chara.isSummonedUnit == false)
                   {
                       // The network ID is sent instead of the object because each peer resolves
                       // it through NetWorkIDManager.objList in CallMapPanelCtl.
                       InvokeNetMethod(new NetMethod(CallMapPanelCtl),chara.netWorkID);
                   }
               }), null,float.MaxValue, lastSummonCircle.transform);
            shapeCollider.checkType = ColliderCtl.CheckType.Enter;
            shapeCollider.unAddList = true;
        }
    }
    [NetEvent]
    static void CallMapPanelCtl(ArgsInfo info)
    {
        CharaCtl chara = NetWorkIDManager.objList[info.Next<int>()] as CharaCtl;
        if (MapPanelCtl.lastMapPanelCtl == null)
        {
            MapPanelCtl.Create();
        }
        else
        {
            MapPanelCtl.lastMapPanelCtl.gameObject.SetActive(true);
        }
        chara.aniPlayer.Play(chara.ModAniName("Idle"), 0);
        chara.actionLock = true;
    }
    /// <summary>
    /// Marks the room as cleared and fades the music out, then swaps to track "1" after 3 seconds.
    /// It shades the icon and has the map panel re-check its event nodes and whether the scene has
    /// ended. MapPanelCtl.lastMapPanelCtl must exist.
    /// </summary>
    public void CloseNode()
    {
        closeNode = true;
        Game.SwapBGM(string.Empty, "mp3", 0.6f, false);
        GameManager.AddTask(3, new EventInfo(e => 
        {
            Game.SwapBGM("1", "mp3", 0.2f, true);
        }), true);
        NodePointCtl.preIndex++;
        ActiveIconShadow();
        MapPanelCtl.lastMapPanelCtl.CheckEventNodeList();
        MapPanelCtl.lastMapPanelCtl.CheckSceneEnd();
    }
    /// <summary>
    /// For combat types only, adds a handler to team 2's clear manager. NetCreateChara calls this
    /// after the last enemy of each wave, so every wave registers its own handler. With three
    /// waves, clearing at count 0 schedules wave 1, clearing at 1 schedules wave 2, and clearing at
    /// 2 fails 2 &lt; 2 and closes the node.
    /// </summary>
    public void CreateCharaClearEvent()
    {
        if (info.type == Type.Dissimilation || info.type == Type.Large
            || info.type == Type.UnDmg || info.type == Type.Time 
            || info.type == Type.Monster || info.type == Type.Elite || info.type == Type.Boss) 
        {
            BattlePanelCtl.lastBattlePanel.team2.
                charaClearManager.AddEvent(new EventInfo(e =>
                {
                    if (createCharaCount < enemyGroupList.Count - 1)
                    {
                        // Reset so the flag tracks the wave now being spawned. The 1.5 second
                        // delay passes before the next wave's count and spawn.
                        wasCreateChara = false;
                        GameManager.AddTask(1.5f, new EventInfo(_e =>
                        {
                            createCharaCount++;
                            CreateChara(true);
                        }), true);
                    }
                    else
                    {
                        CloseNode();
                        // Above floor 2, a message goes to team 1's first character instead of a
                        // portal being opened.
                        if (MapPanelCtl.floor > 2)
                        {
                            GameManager.AddTask(3, new EventInfo(_e => 
                            {
                                MsgFrameCtl.Create(BattlePanelCtl.lastBattlePanel.team1.GetCharaForIndex(0).shapeCollider, "已经完成版本测试内容，接下来的内容有待开发，谢谢测试！");
                            }), true);
                        }
                        else
                        {
                            CreatePortal();
                        }
                        // Reward rules: Dissimilation gets a senior chest worth 120. UnDmg gets a
                        // low chest worth 100 only if no hit was taken. Large, Elite, and Time
                        // gets a low chest worth 80, Time only if the timer did not run out. Boss
                        // gets both kinds, and Monster and Challenge get none.
                        if (info.type == Type.Dissimilation)
                        {
                            CreateTreasure("SeniorTreasureChest", 120);
                        }
                        else if(info.type == Type.UnDmg && unDmg)
                        {
                            CreateTreasure("LowTreasureChest",100);
                        }
                        else if(info.type == Type.Large
                            || (info.type == Type.Time && timeUp == false)
                            || info.type == Type.Elite)
                        {
                            CreateTreasure("LowTreasureChest", 80);
                        }
                        else if(info.type == Type.Boss)
                        {
                            CreateTreasure("LowTreasureChest", 80);
                            CreateTreasure("SeniorTreasureChest", 120);
                        }
                        // Removes the challenge's label when the last wave is cleared.
                        if(taskLabelCtl != null)
                        {
                            Destroy(taskLabelCtl.gameObject);
                        }
                    }
                    return true;
                }));
        }
    }
    public SceneObjCtl sceneDecorateCtl { get; set; }
    /// <summary>
    /// Runs as chained timers. At once: save the party, darken, and park players inactive at the
    /// origin. At +0.3s: raise the camera, hide the previous node's objects and show this node's.
    /// At +1.05s: load "Scene"+floor. At +1.35s: undarken and decorate once. At +1.55s: run
    /// swapEventInfo and restore the players at the spawn centre. At about +2.55s: run eventInfo.
    /// </summary>
    public void SwapScene(EventInfo eventInfo,EventInfo swapEventInfo = null)
    {
        // The party is copied because team1.charaList is cleared below and replaced by this saved
        // list when the new scene is ready.
        BattlePanelCtl.lastBattlePanel.playerSaveList = new List<CharaCtl>(BattlePanelCtl.lastBattlePanel.team1.charaList);
        GameManager.instance.shadyCtl.Shadow();
        var circle = EffectCtl.Create(SceneCtl.lastSceneCtl.portalPos.transform.position, "ParSys/SummonMagicCircle");
        for (int i = 0; i < BattlePanelCtl.lastBattlePanel.team1.charaList.Count; i++)
        {
            CharaCtl chara = BattlePanelCtl.lastBattlePanel.team1.charaList[i];
            chara.transform.position = Vector3.zero;
            // Moving and hiding the players keeps them out of the scene being torn down, and
            // releasing actionLock undoes the lock set by CallMapPanelCtl.
            chara.gameObject.active = false;
            chara.actionLock = false;
        }
        if(lastSummonCircle != null)
        {
            Destroy(lastSummonCircle.gameObject);
        }

        BattlePanelCtl.lastBattlePanel.team1.charaList.Clear();
        GameManager.instance.cameraLockCtl.bindList.Clear();

        Game.PlaySound("TeleportationCircle", "wav", 0.15f, 1);
        GameManager.AddTask(0.3f, new EventInfo(e =>
        {
            GameManager.instance.cameraLockCtl.pos = new Vector3(0, 60f, -13.9f);
            GameManager.instance.cameraLockCtl.aimMove.Aim(GameManager.instance.cameraLockCtl.pos, true, true);
            GameManager.instance.cameraLockCtl.aimMove.v = 50;

            if(lastMapNode != null)
            {
                // Leaving a boss room makes the map panel check and destroy its last saved node
                // list.
                if(lastMapNode.info.type == Type.Boss)
                {
                    MapPanelCtl.lastMapPanelCtl.CheckAndDestroyLastSaveNodeList();
                }
                // Entries for destroyed objects compare equal to null in Unity and are removed.
                // The i-- keeps the loop from skipping the element that shifts into slot i.
                for (int i = 0; i < lastMapNode.allObjList.Count; i++)
                {
                    if (lastMapNode.allObjList[i] != null)
                    {
                        lastMapNode.allObjList[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        lastMapNode.allObjList.RemoveAt(i);
                        i--;
                    }
                }
            }
            for (int i = 0; i < pubAllObjList.Count; i++)
            {
                if (pubAllObjList[i] != null)
                {
                    Destroy(pubAllObjList[i].gameObject);
                }
            }
            pubAllObjList.Clear();

            for (int i = 0; i < allObjList.Count; i++)
            {
                if (allObjList[i] != null)
                {
                    allObjList[i].gameObject.SetActive(true);
                }
                else
                {
                    allObjList.RemoveAt(i);
                    i--;
                }
            }

            GameManager.AddTask(0.75f, new EventInfo(_e =>
            {
                //下一个场景-------------------------------------------------
                SceneCtl.SwapNewScene("Scene" + MapPanelCtl.floor);
                Vector3 centerPos = SceneCtl.lastSceneCtl.charaBuild.transform.position;
                // y is zeroed so the camera offsets are measured from ground level under the spawn
                // area.
                centerPos.y = 0;
                GameManager.instance.cameraLockCtl.transform.position = centerPos + new Vector3(0, 60f, -13.9f);
                GameManager.instance.cameraLockCtl.pos = new Vector3(0, 8.3f, -13.9f);
                GameManager.instance.cameraLockCtl.aimMove.Aim(centerPos + new Vector3(0, 8.3f, -13.9f), true, true);
                GameManager.instance.cameraLockCtl.aimMove.v = 60;
                GameManager.AddTask(0.3f, new EventInfo(__e =>
                {
                    GameManager.instance.shadyCtl.Gone();
                    // Created only on the first visit, so revisiting a node does not stack
                    // decorations.
                    if (wasCreateSceneObj == false)
                    {
                        SceneCtl.lastSceneCtl.CreateSceneObj(10);
                        wasCreateSceneObj = true;
                    }
                }), true);
                GameManager.AddTask(0.5f, new EventInfo(__e =>
                {
                    // The binds are cleared again just before rebinding, so only the local
                    // player's characters are followed.
                    GameManager.instance.cameraLockCtl.bindList.Clear();
                    if(swapEventInfo != null)
                    {
                        swapEventInfo.Invoke();
                    }
                    BattlePanelCtl.lastBattlePanel.team1.charaList = BattlePanelCtl.lastBattlePanel.playerSaveList;
                    circle = EffectCtl.Create(centerPos, "ParSys/SummonMagicCircle");
                    for (int i = 0; i < BattlePanelCtl.lastBattlePanel.team1.charaList.Count; i++)
                    {
                        CharaCtl chara = BattlePanelCtl.lastBattlePanel.team1.charaList[i];
                        if (chara != null && chara.playerID == GameManager.myPlayerID)
                        {
                            GameManager.instance.cameraLockCtl.bindList.Add(chara.transform);
                        }
                        chara.transform.position = centerPos;
                        chara.gameObject.active = true;
                    }
                    // eventInfo, such as the first wave spawn, runs one second after the players
                    // reappear.
                    if (eventInfo != null)
                    {
                        GameManager.AddTask(1, new EventInfo(___e =>
                        {
                            eventInfo.Invoke();
                        }), true);
                    }
                    wasLock = false;
                }), true);
            }), true);
        }),true);
    }
    /// <summary>
    /// Only floor 1 adds a boss entry, "SkeletonGeneral" with weight 10, so on other floors the
    /// pool stays empty. Every name the weighted draw passes to the callback goes into the list.
    /// </summary>
    static List<string> SelectBossList(float maxPoint)
    {
        List<string> enemyStrList = new List<string>();
        ObjectPool<string> pool_boss = new ObjectPool<string>();
        if (MapPanelCtl.floor == 1)
        {
            pool_boss.Add("SkeletonGeneral", 10);
        }
        pool_boss.GetRandom(maxPoint, new EventInfo(e =>
        {
            string objName = e.GetInvokeParams<string>(0);
            enemyStrList.Add(objName);
        }));
        return enemyStrList;
    }
    /// <summary>
    /// Spends a point budget. With maxPoint 70 and a cheapest weight of 15, the floor is
    /// max(20,15)=20 and disMaxCount = floor((70-20)/50) = 1. Each buff rolled costs 50 times its
    /// weight. There is then a 30% chance of a pack of one name, and the rest is drawn from the
    /// pool. The pool must not be empty, or Min throws.
    /// </summary>
    static List<string> SelectCharaList(float maxPoint, ObjectPool<string> pool,ref int disCount)
    {
        List<string> enemyStrList = new List<string>();
        int disMaxCount = Mathf.FloorToInt((maxPoint - Mathf.Max(20, pool.list.Min(e => e.weight))) / dissimilationPoint);
        int disC = GameHelp.Random(0, disMaxCount);
        for (int i = 0; i < disC; i++)
        {
            var ranDis = MapPanelCtl.disBuffPool.GetRandom();
            maxPoint -= dissimilationPoint * ranDis.weight;
            disCount++;
        }
        if (GameHelp.RanRate(0.3f))
        {
            // A pack keeps adding the same entry while it is affordable. For example, weight 20
            // and count 3 from 50 points leave 50→30→10, and all three are added.
            int count = GameHelp.Random(2, 5);
            var info = pool.GetRandom();
            for (int i = 0; i < count; i++)
            {
                if (maxPoint >= info.weight)
                {
                    maxPoint -= info.weight;
                    enemyStrList.Add(info.obj);
                }
            }
        }
        pool.GetRandom(maxPoint, new EventInfo(e =>
        {
            string objName = e.GetInvokeParams<string>(0);
            enemyStrList.Add(objName);
        }));
        return enemyStrList;
    }
}
public partial class MapNodeCtl
{
    /// <summary>
    /// The live list of team 2 (enemy) characters, read when choosing who receives dissimilation
    /// buffs.
    /// </summary>
    public static List<CharaCtl> enemyTeam
    {
        get
        {
            return BattlePanelCtl.lastBattlePanel.team2.charaList;
        }
    }
    /// <summary>
    /// preMapNode is the node the static network handlers spawn for and count waves on. lastMapNode
    /// is read in SwapScene as the room being left, whose objects are hidden.
    /// </summary>
    public static MapNodeCtl lastMapNode = null;
    public static MapNodeCtl preMapNode = null;

    /// <summary>
    /// Point cost of one unit of dissimilation weight in SelectCharaList.
    /// </summary>
    static float dissimilationPoint = 50;


    public List<EnemyGroup> enemyGroupList = new List<EnemyGroup>();
    /// <summary>
    /// Totals across all waves, filled at the end of Assigns. It is built with a zero budget, so it
    /// rolls nothing itself.
    /// </summary>
    public EnemyGroup sumGroup = new EnemyGroup();
    /// <summary>
    /// The alpha target Update fades toward. ToDestroy sets it to 0.
    /// </summary>
    private Color aimColor = Color.white;
    bool unDmg = true;

    /// <summary>
    /// Per-second lerp rates, scaled by deltaTime in Update. range is the horizontal spacing
    /// between nodes in a group.
    /// </summary>
    static float speed = 25;
    static float movSpeed = 15;

    public static float range = 150;
    /// <summary>
    /// On floor 1, enemyPoint is 70. Elite waves get 70, 87.5 and 105. Dissimilation waves get 90,
    /// 107.5 and 125, with 2, 3 and 4 extra buffs. Large waves get 105, 122.5 and 140, and
    /// UnDmg/Time waves get 70, 87.5 and 105. Boss gets one group, and other types get none here.
    /// </summary>
    private void Assigns()
    {
        RenewEnemyPool();
        if (info.type == Type.Boss)
        {
            EnemyGroup group = new EnemyGroup(enemyPoint, pool, true, null);
            enemyGroupList.Add(group);
        }
        else if (info.type == Type.Elite)
        {
            for (int i = 0; i < 3; i++)
            {
                EnemyGroup group = new EnemyGroup(enemyPoint * (1 + i * 0.25f), pool, false);
                enemyGroupList.Add(group);
                // Set after construction. That is enough, because createEvent is only read when
                // each enemy spawns.
                group.createEvent = new EventInfo(e =>
                {
                    CharaCtl chara = e.GetInvokeParams<CharaCtl>(0);
                    // maxHp is raised and hp is set to match, so elites spawn at full health. They
                    // also get extra attack, AI level, gold and movement speed.
                    chara.info.hp = chara.info.maxHp = chara.info.maxHp * 1.5f;
                    chara.info.atk *= 1.5f;
                    chara.ai.aiLevel += 2;
                    chara.info.gold *= 2;
                    chara.info.movSpeed += 0.5f;
                });
            }
        }
        else if (info.type == Type.Dissimilation)
        {
            for (int i = 0; i < 3; i++)
            {
                float point = enemyPoint * (1 + i * 0.25f) + 20;
                var group = new EnemyGroup(point, pool);
                group.disCount += (2 + i);
                enemyGroupList.Add(group);

            }
        }
        else if (info.type == Type.Large)
        {
            for (int i = 0; i < 3; i++)
            {
                EnemyGroup group = new EnemyGroup(enemyPoint * (1.5f + i * 0.25f), pool, false);
                enemyGroupList.Add(group);
            }
        }
        else if (info.type == Type.UnDmg || info.type == Type.Time)
        {
            for (int i = 0; i < 3; i++)
            {
                EnemyGroup group = new EnemyGroup(enemyPoint * (1 + i * 0.25f), pool, false);
                enemyGroupList.Add(group);
            }
        }
        // Merges every wave into sumGroup by name. For example, waves [A×2] and [A×1, B×1] give
        // A×3 and B×1.
        for (int i = 0; i < enemyGroupList.Count; i++)
        {
            EnemyGroup group = enemyGroupList[i];
            for (int j = 0; j < group.enemyInfoList.Count; j++)
            {
                EnemyInfo _info = group.enemyInfoList[j];
                int index = sumGroup.enemyInfoList.FindIndex(e => e.name == _info.name);
                if (index == -1)
                {
                    sumGroup.enemyInfoList.Add(new EnemyInfo(_info.name) { count = _info.count });
                }
                else
                {
                    sumGroup.enemyInfoList[index].count += _info.count;
                }
            }
        }
    }
    /// <summary>
    /// Adds three draws from the map panel's enemy pool with their weights. It appends, so each
    /// call grows the pool.
    /// </summary>
    public void RenewEnemyPool()
    {
        for (int i = 0; i < 3; i++)
        {
            var info = MapPanelCtl.enemyStrPool.GetRandom(true);
            pool.Add(info.obj, info.weight);
        }
    }
    /// <summary>
    /// Instantiates the node under the panel's node root and registers it in its group. index is
    /// the list size before the add. It then sets visuals from info and rolls the waves, so
    /// MapPanelCtl.floor must already be correct.
    /// </summary>
    public static MapNodeCtl Create(MapNodeCtl.Info info, MapPanelCtl.MapNodeGroup group)
    {
        MapNodeCtl node = Game.Instantiate<MapNodeCtl>(Game.UIObj("MapNode"));
        GameHelp.SetAbsParent(node.transform, MapPanelCtl.lastMapPanelCtl.nodeRoot);
        node.group = group;
        node.index = group.list.Count;
        group.list.Add(node);
        // It starts 50 units off its row and at depth 80, and Update slides it into place.
        node.rectTrs.anchoredPosition3D = new Vector3(0, group.y - GameHelp.GetPMRate(group.y) * 50, 80);
        node.info = info;
        node.lightCtl = EffectCtl.Create(node.transform, Vector3.zero, "RoomUIPar/" + info.type.ToString(), 0);
        node.icon.sprite = Game.Spt("Icon/Room@" + info.type.ToString());
        node.icon.color = info.color;
        node.name = info.type.ToString();
        node.Assigns();
        return node;
    }
    public static void CreateDisBuffNoRepeat(CharaCtl chara)
    {
        // A time-based seed goes with the call so every peer rolls the same buff.
        InvokeNetMethod(new NetMethod(NetCreateDisBuffNoRepeat), chara.netWorkID, GameHelp.timeRanSeed);
    }
    [NetEvent]
    public static void NetCreateDisBuffNoRepeat(ArgsInfo args)
    {
        int id = args.Next<int>();
        int ranSeed = args.Next<int>();
        // Reseeding the shared GameHelp.ran keeps every peer's following random draws in step.
        GameHelp.ran = new System.Random(ranSeed);
        CharaCtl chara = NetWorkIDManager.objList[id] as CharaCtl;
        // Draws from a clone, so the map panel's master buff pool is left as it is.
        ObjectPool<string> pool = MapPanelCtl.disBuffPool.Clone();
        // Up to three draws. The first buff the character does not already have is applied at
        // level 1 for 1000. If all three are already present, no buff is added, but the gold bonus
        // of 3 is still granted.
        for (int i = 0; i < 3; i++)
        {
            var ranInfo = pool.GetRandom(true);
            if (chara.GetBuff(ranInfo.obj) == null)
            {
                BuffCtl.Create(chara, ranInfo.obj, 1, 1000);
                break;
            }
        }
        chara.info.gold += 3;
    }
    [NetEvent]
    public static void NetCreateCharaGroup(ArgsInfo info)
    {
        //preMapNode de作用为解决流程上的不同步问题
        preMapNode.wasTrigger = true;
        bool unSwapScene = info.Next<bool>();
        EventInfo createEvent = new EventInfo(e_1 =>
        {
            // Nothing is spawned once the wave index has passed the last group.
            if (preMapNode.createCharaCount > preMapNode.enemyGroupList.Count - 1)
            {
                return;
            }
            EnemyGroup group = preMapNode.enemyGroupList[preMapNode.createCharaCount];
            int count = group.enemyStrList.Count;
            for (int i = 0; i < count; i++)
            {
                GameManager.AddTask(i * 0.5f, new EventInfo(e =>
                {
                    //延后初始化所需的内容
                    Vector3 pos = SceneCtl.lastSceneCtl.enemyBuild.RanPointInArea();
                    // e.tag is the enemy name, and parameter 0 is the last-enemy flag bound below.
                    // Three fresh IDs are allocated here so every peer registers the character,
                    // its AI and its aimMove under the same numbers.
                    InvokeNetMethod(new NetMethod(NetCreateChara), e.tag,
                        e.GetParams<bool>(0), pos, NetWorkIDManager.GetNewID, NetWorkIDManager.GetNewID, NetWorkIDManager.GetNewID);
                }, preMapNode.enemyGroupList[preMapNode.createCharaCount].enemyStrList[i],
                (i == count - 1)), true);
            }
        });
        if (unSwapScene)
        {
            createEvent.Invoke();
        }
        else
        {
            preMapNode.SwapScene(createEvent);
        }
    }
    [NetEvent]
    public static void NetCreateChara(ArgsInfo info)
    {
        string name = info.Next<string>();
        bool lastChara = info.Next<bool>();
        Vector3 pos = info.Next<Vector3>();
        int charaID = info.Next<int>();
        int aiID = info.Next<int>();
        int aimMoveID = info.Next<int>();

        EnemyGroup enemyGroup = preMapNode.enemyGroupList[preMapNode.createCharaCount];
        var chara = BattlePanelCtl.lastBattlePanel.team2.CreateChara(pos, name);
        NetWorkIDManager.SetIDObject(charaID, chara);
        chara.ai.netID = chara.ai.netWorkID = aiID;
        NetWorkIDManager.SetIDObject(aiID, chara.ai.constructorObj);
        NetWorkIDManager.SetIDObject(aimMoveID, chara.aimMove);
        var cir = EffectCtl.Create(chara.transform, Vector3.zero, "ParSys/SummonMagicCircle2");
        // The summon circle is 1.6 times the collider's x scale, flattened to y=1.
        cir.transform.localScale = Vector3.one * chara.shapeCollider.transform.localScale.x * 1.6f;
        cir.transform.localScale = new Vector3(cir.transform.localScale.x, 1, cir.transform.localScale.x);
        cir.OrderBind(chara.order);
        if (enemyGroup.createEvent != null)
        {
            enemyGroup.createEvent.Invoke(chara);
        }
        // The last enemy hands out disCount buffs to random team-2 members, marks the wave as
        // spawned and registers the clear handler. The handler exists only once the whole wave has
        // been created.
        if (lastChara)
        {
            for (int i = 0; i < enemyGroup.disCount; i++)
            {
                int disIndex = GameHelp.Random(0, enemyTeam.Count - 1);
                CharaCtl dis = enemyTeam[disIndex];
                CreateDisBuffNoRepeat(dis);
            }
            preMapNode.wasCreateChara = true;
            preMapNode.CreateCharaClearEvent();
        }
    }
    /// <summary>
    /// With the default false, the first wave goes through SwapScene.
    /// </summary>
    public void CreateChara(bool unSwapScene = false)
    {
        InvokeNetMethod(new NetMethod(NetCreateCharaGroup), unSwapScene);
    }
    /// <summary>
    /// Spawns a chest at the origin with value stored as "Weight". Opening it shades this node's
    /// icon. The drop animation's "effect" event plays a sound and a dust effect.
    /// </summary>
    public void CreateTreasure(string name = "SeniorTreasureChest",float value = 0)
    {
        ItemCtl item = ItemCtl.Create(Vector3.zero, name);
        item.valueTag = string.Empty;
        item.itemBase.info.SetFloat("Weight", value);
        item.treasureChestOpen = new EventInfo(e =>
        {
            ActiveIconShadow();
        });
        item.aniPlayer.startEndEvent = new EventInfo(e =>
        {
            item.aniPlayer.Play("Drop");
            item.aniPlayer.AddEvent(new EventInfo( __e =>
            {
                Game.PlaySound("Drop", "wav", item.transform.position, 0.3f, 1.2f);
                EffectCtl.Create(item.transform.position, "ParSys/Dust");
            }, "effect"));
        });
    }
    public void CreateTreasureRoom()
    {
        // Passed as swapEventInfo, so the portal and chest appear before the players are restored.
        SwapScene(null,new EventInfo(e =>
        {
            CreatePortal();
            CreateTreasure();
        }));
    }
    /// <summary>
    /// Fades out and, by default, leaves its group. Its objects and decoration are destroyed at
    /// once, while the GameObject itself is destroyed by Update once the alpha drops under 0.05.
    /// </summary>
    public void ToDestroy(bool removeGroup = true)
    {
        aimColor = aimColor.SetAlpha(0);
        if(removeGroup == true)
        {
            group.Remove(this);
        }
        toDestroy = true;
        ClearAllObjList();
        DestroySceneDecorateCtl();
    }
    public void DestroySceneDecorateCtl()
    {
        if(sceneDecorateCtl != null)
        {
            Destroy(sceneDecorateCtl.gameObject);
        }
    }
    public void ClearAllObjList()
    {
        for (int i = 0; i < allObjList.Count; i++)
        {
            if (allObjList[i] != null)
            {
                Destroy(allObjList[i].gameObject);
            }
        }
        allObjList.Clear();
    }
    /// <summary>
    /// Layout x is index*range - (Count-1)*0.5*range, so three nodes sit at -150, 0 and 150. The
    /// focused node comes forward to z -30, shows its message and turns on its light. A dying node
    /// drifts 50 units off its row.
    /// </summary>
    public new void Update()
    {
        color = Color.LerpUnclamped(color, aimColor, Time.deltaTime * speed);
        if (toDestroy)
        {
            if(color.a < 0.05f)
            {
                Destroy(gameObject);
            }
            else
            {
                rectTrs.anchoredPosition3D = Vector3.LerpUnclamped
                    (rectTrs.anchoredPosition3D, new Vector3(rectTrs.anchoredPosition3D.x, group.y + GameHelp.GetPMRate(group.y) * 50, 0
                    ), Time.deltaTime * movSpeed);
            }
        }
        else if (group.preIndex == index)
        {
            MapPanelCtl.lastMapPanelCtl.text.text = info.msg;
            lightCtl.gameObject.SetActive(true);
            rectTrs.anchoredPosition3D = Vector3.LerpUnclamped
                (rectTrs.anchoredPosition3D, new Vector3(index * range - (group.list.Count - 1) * 0.5f * range, group.y, -30
                ), Time.deltaTime * movSpeed);
        }
        else
        {
            lightCtl.gameObject.SetActive(false);
            rectTrs.anchoredPosition3D = Vector3.LerpUnclamped
                (rectTrs.anchoredPosition3D, new Vector3(index * range - (group.list.Count - 1) * 0.5f * range, group.y, 0
                ), Time.deltaTime * movSpeed);
        }
    }
    public void CreateStart()
    {
    }
    public void CreatePeaceRoom()
    {
        // Builds a shop with five selling platforms stepped around the origin: the ray argument
        // 30*i+120 runs 120, 150, 180, 210 and 240 at distance 3, shifted 5 along z. Three sell
        // equipment and two sell items from the no-gold pool.
        SwapScene(null, new EventInfo(e =>
        {
            CreatePortal();
            for (int i = 0; i < 5; i++)
            {
                ObjectPool<string>.ObjectInfo info = null;
                if (i < 3)
                {
                    info = MapPanelCtl.equipPool.GetRandom(true);
                }
                else
                {
                    info = MapPanelCtl.itemsNoGoldPool.GetRandom(true);
                }
                var npc = ItemCtl.Create(GameHelp.CenteringOnPositionRayToPoint(Vector3.zero, 30 * i + 180 - 60, 3, "Y") + new Vector3(0, 0, 5), "SellingPlatform", 1, info.obj);
                itemList.Add(npc);
            }
        }));
    }
    public void CreateAltar()
    {
        SwapScene(null, new EventInfo(e =>
        {
            CreatePortal();
            ItemCtl.Create(new Vector3(0, 0, 3), "Altar");
        }));
    }


    /// <summary>
    /// Hides the map panel first. A revisit gets only a portal. Otherwise the room is filled by
    /// type, and the Time and UnDmg challenge trackers are set up after that.
    /// </summary>
    public void Build()
    {
        MapPanelCtl.lastMapPanelCtl.active = false;
        if (wasBuild)
        {
            SwapScene(null, new EventInfo(e =>
            {
                CreatePortal();
            }));
            return;
        }
        if (info.type == Type.Monster)
        {
            CreateChara();
        }
        else if (info.type == Type.Elite)
        {
            CreateChara();
        }
        else if (info.type == Type.Boss)
        {
            CreateBoss();
        }
        else if (info.type == Type.NPC)
        {
            MapPanelCtl.NPCType type = MapPanelCtl.npcPool.GetRandom(false).obj;
            SwapScene(null, new EventInfo(e =>
            {
                CreatePortal();
                // The NPC room always places "Elder" with a portal.
                ItemCtl.Create(new Vector3(0, 0, 3), "Elder");
            }));
        }
        else if (info.type == Type.Peace)
        {
            CreatePeaceRoom();
        }
        else if (info.type == Type.Altar)
        {
            CreateAltar();
        }
        else if (info.type == Type.Treasure)
        {
            CreateTreasureRoom();
        }
        else if (info.type == Type.Start)
        {
            CreateStart();
        }
        else if (info.type == Type.Challenge)
        {
            CreateChara();
        }
        else if (info.type == Type.Dissimilation)
        {
            CreateChara();
        }
        else if (info.type == Type.Large)
        {
            CreateChara();
        }
        else if (info.type == Type.UnDmg || info.type == Type.Time)
        {
            CreateChara();
        }

        if (info.type == Type.Time)
        {
            GameManager.AddTask(3, new EventInfo(e =>
            {
                // The timer's one-second cooldown allows one decrement per second from 60. The
                // remaining time lives in the event's parameter slot 1, written back with
                // SetParams so it persists between ticks.
                CDTimer cdTimer = new CDTimer(1);
                float maxTime = 60f;
                // With two players, maxRate is 2 and point is 200, passed to the label.
                float maxRate = 1 + BattlePanelCtl.lastBattlePanel.team1.playerCount * 0.5f;
                float point = maxRate * 100;
                taskLabelCtl = TaskLabelCtl.Create("限时挑战", new EventInfo(_e =>
                {
                    TaskLabelCtl label = _e.GetInvokeParams<TaskLabelCtl>(0);
                    //低几率存在跨线程过度异常！
                    CDTimer lastCdTimer = _e.GetParams<CDTimer>(0);
                    float time = _e.GetParams<float>(1);
                    lastCdTimer.Renew();
                    label.valueBar.rate = time / maxTime;
                    if (lastCdTimer.canUse)
                    {
                        time -= 1;
                        _e.SetParams(1, time);
                        label.des.text = time.ToString();
                        lastCdTimer.Use();
                        // When the countdown reaches zero, timeUp blocks the Time chest and the
                        // label is removed.
                        if (time <= 0)
                        {
                            timeUp = true;
                            Destroy(label.gameObject);
                        }
                    }
                }, string.Empty, cdTimer, maxTime, point));
                taskLabelCtl.icon.sprite = icon.sprite;
            }), true);
        }
        else if (info.type == Type.UnDmg)
        {
            float maxRate = 1 + BattlePanelCtl.lastBattlePanel.team1.playerCount * 0.5f;
            float point = maxRate * 100;
            taskLabelCtl = TaskLabelCtl.Create("无伤挑战");
            // A global damage hook. The first time team 2 damages team 1, the label is removed and
            // unDmg is cleared so no chest is given. It returns true only for that case.
            CharaCtl.pubDamageEventList.Add(new EventInfo(_e =>
            {
                CharaCtl enemy = _e.GetInvokeParams<CharaCtl>(0);
                CharaCtl my = _e.GetInvokeParams<CharaCtl>(1);
                if (enemy.info.team == 2 && my.info.team == 1)
                {
                    if (taskLabelCtl != null)
                    {
                        Destroy(taskLabelCtl.gameObject);
                    }
                    unDmg = false;
                    return true;
                }
                return false;
            }));
            taskLabelCtl.icon.sprite = icon.sprite;
        }
        // Set after the first build, so the enemy spawn and hooks happen once per node.
        wasBuild = true;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (active == false)
        {
            return;
        }
    }

    /// <summary>
    /// Grows by 30 per floor: 70 on floor 1, 100 on floor 2, 130 on floor 3.
    /// </summary>
    public float enemyPoint
    {
        get
        {
            return 40 + MapPanelCtl.floor * 30;
        }
    }
}
