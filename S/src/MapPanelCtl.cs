/*
 * Drives the map shown between battles. The map has a row of event nodes and a row of monster
 * nodes, and a keyboard cursor moves along a row or jumps to the other row. A scene counter ends
 * each floor with a boss node and then builds the next floor's monster row. Node creation goes
 * through Invoke calls. Their NetEvent handlers read a random seed and a network ID back from
 * ArgsInfo in the order they were passed. Nearly all map state lives in static fields that outlive
 * the panel, and CallDestroy resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapPanelCtl : PanelCtl
{
    /// <summary>
    /// Set in OnAwake. NodePointCtl.Create parents its points under this instance's lineRoot.
    /// </summary>
    public static MapPanelCtl lastMapPanelCtl;
    public RectTransform root { get; set; }
    public Transform lineRoot { get; set; }
    public Transform nodeRoot { get; set; }
    public RectTransform mark { get; set; }
    public RectTransform enemyInfoRoot { get; set; }


    List<Polygon2D.Point> surplusIdList = new List<Polygon2D.Point>();
    public List<MapNodeCtl> nodeList = new List<MapNodeCtl>();
    public List<MapNodeCtl.Info> nodeInfoList = new List<MapNodeCtl.Info>();
    public Text text { get; set; }
    public Text floorLabel { get; set; }
    public static float distance = 128;

    /// <summary>
    /// Read only by DistributionRoomType, where it sets how many room infos are generated.
    /// </summary>
    public float nodeCount;

    /// <summary>
    /// The event row is built at y 170 and the monster row at y -50. The number is stored in
    /// MapNodeGroup.y.
    /// </summary>
    public static MapNodeGroup eventNodeGroup = new MapNodeGroup(170);
    public static MapNodeGroup monsterNodeGroup = new MapNodeGroup(-50);
    /// <summary>
    /// The row the cursor is in. Update, Chose and CreateEnemyInfoList all index preGroup.list with
    /// preGroup.preIndex.
    /// </summary>
    public static MapNodeGroup preGroup;
    /// <summary>
    /// Enemy and event infos are drawn with notRepeat. Each entry is returned at most once until
    /// every entry has been drawn and the list refills.
    /// </summary>
    static ObjectPool<MapNodeCtl.Info> enemyPool = new ObjectPool<MapNodeCtl.Info>();
    static ObjectPool<MapNodeCtl.Info> eventPool = new ObjectPool<MapNodeCtl.Info>();
    public static ObjectPool<string> equipPool = new ObjectPool<string>();
    public static ObjectPool<string> itemsPool = new ObjectPool<string>();
    public static ObjectPool<string> itemsConsumptionPropsPool = new ObjectPool<string>();
    public static ObjectPool<string> itemsNoGoldPool = new ObjectPool<string>();
    public static ObjectPool<string> disBuffPool = new ObjectPool<string>();
    public static ObjectPool<string> enemyStrPool = new ObjectPool<string>();
    public static MapNodeCtl.Info boss = new MapNodeCtl.Info("Boss", MapNodeCtl.Type.Boss);
    public enum NPCType
    {
        Mercenary,
        Robber,
        Task,
    }
    public static ObjectPool<NPCType> npcPool = new ObjectPool<NPCType>();
    /// <summary>
    /// Monster nodes from finished floors, hidden by SaveLastNode instead of being destroyed.
    /// </summary>
    public static List<MapNodeCtl> lastSaveNodeCtlList = new List<MapNodeCtl>();
    /// <summary>
    /// Counts scenes within the current floor. CheckSceneEnd compares it with maxScene to decide
    /// when to spawn the boss and when to start a new floor.
    /// </summary>
    public static int scene = 0;
    public static int maxScene = 3;
    public static float floor = 1;
    /// <summary>
    /// When true, Update ignores all input.
    /// </summary>
    public static bool lockState = false;
    /// <summary>
    /// Enemy info widgets currently shown for the selected monster node.
    /// </summary>
    public static List<EnemyInfoCtl> enemyInfoList = new List<EnemyInfoCtl>();
    /// <summary>
    /// Returns every static map field to its starting value: scene 0, maxScene 3, floor 1, empty
    /// rows and cleared node points. It then destroys the node objects, this panel and the current
    /// scene controller. The statics outlive the panel, so without this call the old floor's
    /// counters and nodes would carry into the next map.
    /// </summary>
    public void CallDestroy()
    {
        lastSaveNodeCtlList.Clear();
        eventNodeGroup.list.Clear();
        monsterNodeGroup.list.Clear();

        eventNodeGroup.preIndex = 0;
        monsterNodeGroup.preIndex = 0;
        scene = 0;
        maxScene = 3;
        floor = 1f;
        NodePointCtl.ctlList.Clear();
        NodePointCtl.preIndex = 0;

        // The null checks skip entries that are null, including Unity objects that were already
        // destroyed.
        foreach (var item in MapNodeCtl.pubAllObjList)
        {
            if (item != null)
                Destroy(item);
        }
        if (MapNodeCtl.preMapNode != null)
        {
            foreach (var item in MapNodeCtl.preMapNode.allObjList)
            {
                if (item != null)
                    Destroy(item);
            }
        }
        MapNodeCtl.lastMapNode = null;
        MapNodeCtl.preMapNode = null;
        Destroy(gameObject);

        // Expects SceneCtl.lastSceneCtl to be set. It is cleared right after, so no field keeps
        // the destroyed reference.
        Destroy(SceneCtl.lastSceneCtl.gameObject);
        SceneCtl.lastSceneCtl = null;
    }
    /// <summary>
    /// Caches child UI elements by fixed hierarchy paths: Root, Root/Line, Root/Node, Root/Mark,
    /// MsgFrame/Text, Floor and EnemyInfoRoot. Renaming any of these children makes the lookups
    /// fail.
    /// </summary>
    public override void OnAwake()
    {
        lastMapPanelCtl = this;
        root = transform.Find("Root").GetComponent<RectTransform>();
        lineRoot = root.Find("Line");
        nodeRoot = root.Find("Node");
        text = transform.Find("MsgFrame/Text").GetComponent<Text>();
        floorLabel = transform.Find("Floor").GetComponent<Text>();

        mark = root.Find("Mark").GetComponent<RectTransform>();
        enemyInfoRoot = transform.Find("EnemyInfoRoot").GetComponent<RectTransform>();
    }

    public void CreateEventNode()
    {
        // Passes a fresh seed and a new network ID, so NetCreateEventNode can reseed and register
        // the node under that ID.
        Invoke(NetCreateEventNode, GameHelp.timeRanSeed, NetWorkIDManager.GetNewID);
    }
    [NetEvent]
    private void NetCreateEventNode(ArgsInfo info)
    {
        // Reads the seed first and the ID second, matching the Invoke argument order. groupInfo is
        // null only when eventPool has no entries at all, for example before DistributionPool has
        // run.
        GameHelp.SetRanSeed(info.Next<int>());
        var groupInfo = eventPool.GetRandom(true, true);
        if (groupInfo != null)
        {
            var node = MapNodeCtl.Create(groupInfo.obj, eventNodeGroup);
            NetWorkIDManager.SetIDObject(info.Next<int>(), node);
        }
    }
    /// <summary>
    /// Keeps the event row short. With three or more event nodes, the one at index 0 is sent to
    /// ToDestroy before a new one is requested.
    /// </summary>
    public void CheckEventNodeList()
    {
        if (eventNodeGroup.list.Count > 2)
        {
            eventNodeGroup.list[0].ToDestroy(true);
        }
        CreateEventNode();
    }

    public void CheckAndDestroyLastSaveNodeList()
    {
        // Clears each stashed node's object list and scene decoration, then destroys its game
        // object. lastSaveNodeCtlList itself is left unchanged.
        for (int i = 0; i < lastSaveNodeCtlList.Count; i++)
        {
            lastSaveNodeCtlList[i].ClearAllObjList();
            lastSaveNodeCtlList[i].DestroySceneDecorateCtl();
            Destroy(lastSaveNodeCtlList[i].gameObject);
        }
    }
    public void SaveLastNode()
    {
        // Moves the whole monster row into lastSaveNodeCtlList and hides each node, so the next
        // floor's row is built in an empty monsterNodeGroup.
        for (int i = 0; i < monsterNodeGroup.list.Count; i++)
        {
            monsterNodeGroup.list[i].gameObject.SetActive(false);
            lastSaveNodeCtlList.Add(monsterNodeGroup.list[i]);
        }
        monsterNodeGroup.list.Clear();
    }

    [NetEvent]/// BossNode
    private void NetBossNodeCreate(ArgsInfo info)
    {
        // Builds one boss node in the monster row, using the index from the arguments
        // (CheckSceneEnd passes 0). It then focuses the monster row at its first node and rebuilds
        // the enemy info. lastMapNode is cleared so that Update's check allows the boss to be
        // chosen.
        GameHelp.SetRanSeed(info.Next<int>());
        int index = info.Next<int>();
        var node = MapNodeCtl.Create(boss, monsterNodeGroup);
        node.index = index;
        NetWorkIDManager.SetIDObject(info.Next<int>(), node);

        preGroup = monsterNodeGroup;
        monsterNodeGroup.preIndex = 0;

        ClearEnemyInfoList();
        CreateEnemyInfoList();

        MapNodeCtl.lastMapNode = null;
    }
    [NetEvent]/// EnemyNode
    private void NetEnemyNodeCreate(ArgsInfo info)
    {
        // Reads index and then ID, and does not reseed. NetCheckSceneEndNodeGroupCreate reseeds
        // once before requesting the whole row.
        int index = info.Next<int>();
        var node = MapNodeCtl.Create(enemyPool.GetRandom(true, true).obj, monsterNodeGroup);
        node.index = index;
        NetWorkIDManager.SetIDObject(info.Next<int>(), node);
    }
    [NetEvent]
    private void NetCheckSceneEndNodeGroupCreate(ArgsInfo info)
    {
        // Builds the next floor's monster row of maxScene + 1 nodes, giving each node its position
        // i as index, then focuses the row's first node. Example: after the first boss, maxScene
        // is 4, so five nodes with indexes 0 to 4 are created.
        GameHelp.SetRanSeed(info.Next<int>());
        for (int i = 0; i < maxScene + 1; i++)
        {
            Invoke(NetEnemyNodeCreate, i, NetWorkIDManager.GetNewID);
        }

        preGroup = monsterNodeGroup;
        monsterNodeGroup.preIndex = 0;
        MapNodeCtl.lastMapNode = null;
        ClearEnemyInfoList();
        CreateEnemyInfoList();
    }
    public void CheckSceneEnd()
    {
        // Trace with maxScene 3. At scenes 0 and 1 the counter only rises. At scene 2 the row is
        // stashed, a boss node is requested and scene becomes 3. At scene 3 maxScene becomes 4 and
        // floor 2, the row is stashed and a new row is requested. scene is then set to -1, so the
        // final increment leaves it at 0.
        if (scene == maxScene - 1)
        {
            Debug.Log( scene + "/" + maxScene);
            SaveLastNode();

            Invoke(NetBossNodeCreate, GameHelp.timeRanSeed, 0, NetWorkIDManager.GetNewID);
        }
        else if (scene == maxScene)
        {
            maxScene++;
            floor++;
            floorLabel.text = floor.ToString();
            // maxScene is capped at 5 after the increment. From the third floor on, each new row
            // therefore has six nodes.
            if (maxScene > 5)
                maxScene = 5;
            SaveLastNode();

            Invoke(NetCheckSceneEndNodeGroupCreate, GameHelp.timeRanSeed);

            scene = -1;
        }
        scene++;
    }
    /// <summary>
    /// Fills each shared pool only when it is empty, so repeated calls never duplicate entries. The
    /// numbers are weights: ObjectPool treats them as acceptance odds or as costs, depending on the
    /// GetRandom overload used. Order matters here, because itemsPool is cloned from
    /// itemsConsumptionPropsPool and itemsNoGoldPool is copied from itemsPool.
    /// </summary>
    public static void DistributionPool()
    {
        if (npcPool.list.Count == 0)
        {
            npcPool.Add(NPCType.Mercenary, 10);
            npcPool.Add(NPCType.Robber, 10);
            npcPool.Add(NPCType.Task, 10);
        }
        if (disBuffPool.list.Count == 0)
        {
            // These use the default weight of 1.
            disBuffPool.Add("Inflammation");
            disBuffPool.Add("StrongShield");
            disBuffPool.Add("Division");
        }
        if (enemyStrPool.list.Count == 0)
        {
            enemyStrPool.Add("Slime", 10);
            enemyStrPool.Add("IceSlime", 20);
            enemyStrPool.Add("SkeletonWarrior", 20);
            enemyStrPool.Add("SkeletonArcher", 20);
            enemyStrPool.Add("Chomper", 30);
            enemyStrPool.Add("Bat", 30);
            enemyStrPool.Add("RedBat", 35);
            enemyStrPool.Add("Golem", 40);
            enemyStrPool.Add("Ghost", 40);
        }
        if (equipPool.list.Count == 0)
        {
            equipPool.Add("Mace", 80);
            equipPool.Add("StormRing", 80);
            equipPool.Add("LifePendant", 60);
            equipPool.Add("RecoveryRing", 60);
            equipPool.Add("SoulEaterRing", 100);
            equipPool.Add("SkeletonShield", 100);
            equipPool.Add("BloodFangsDagger", 80);
            equipPool.Add("GuardianThunderRing", 80);
            equipPool.Add("DestroyerAxe", 100);
            equipPool.Add("IceSword", 80);
            equipPool.Add("EnergyPendant", 65);
            equipPool.Add("IceBand", 70);
            equipPool.Add("IcePendant", 70);
            equipPool.Add("ResonanceDagger", 100);
            equipPool.Add("CavalryArmor", 100);
            equipPool.Add("BronzeArmor", 100);
        }
        if (itemsConsumptionPropsPool.list.Count == 0)
        {
            itemsConsumptionPropsPool.Add("IceStone", 25);
            itemsConsumptionPropsPool.Add("BurningStone", 35);
            itemsConsumptionPropsPool.Add("HealingPotion", 40);
            itemsConsumptionPropsPool.Add("HealingPotionMid", 80);
            itemsConsumptionPropsPool.Add("ThunderBomb", 25);
            itemsConsumptionPropsPool.Add("FlashBomb", 25);
            itemsConsumptionPropsPool.Add("ThrowingDagger", 10);
            itemsConsumptionPropsPool.Add("Coin", 1); 
        }
        if (itemsPool.list.Count == 0)
        {
            // Clone gives itemsPool its own lists and weight totals, so the two extra entries
            // below do not appear in itemsConsumptionPropsPool. The ObjectInfo entries themselves
            // are shared.
            itemsPool = itemsConsumptionPropsPool.Clone();
            itemsPool.Add("Fruit",  20);
            itemsPool.Add("Barbecue", 60);
        }
        if (itemsNoGoldPool.list.Count == 0)
        {
            // Copies every item except "Coin", keeping its weight.
            for (int i = 0; i < itemsPool.list.Count; i++)
            {
                if (itemsPool.list[i].obj != "Coin")
                    itemsNoGoldPool.Add(itemsPool.list[i].obj, itemsPool.list[i].weight);
            }
        }
        
        if (enemyPool.list.Count == 0)
        {
            // The total weight is 70. Under GetRandom(notRepeat, certainResult), an entry of
            // weight 20 is accepted about 20/70 ≈ 0.29 of the times it is tried.
            enemyPool.Add(new MapNodeCtl.Info("限时", MapNodeCtl.Type.Time), 20);
            enemyPool.Add(new MapNodeCtl.Info("无伤", MapNodeCtl.Type.UnDmg), 20);
            enemyPool.Add(new MapNodeCtl.Info("异化", MapNodeCtl.Type.Dissimilation), 10);
            enemyPool.Add(new MapNodeCtl.Info("精英", MapNodeCtl.Type.Elite), 10);
            enemyPool.Add(new MapNodeCtl.Info("大量", MapNodeCtl.Type.Large), 10);
        }
        if (eventPool.list.Count == 0)
        {
            eventPool.Add(new MapNodeCtl.Info("祭坛", MapNodeCtl.Type.Altar), 10);
            eventPool.Add(new MapNodeCtl.Info("NPC", MapNodeCtl.Type.NPC), 10);
            eventPool.Add(new MapNodeCtl.Info("宝箱", MapNodeCtl.Type.Treasure), 10);
            eventPool.Add(new MapNodeCtl.Info("商店", MapNodeCtl.Type.Peace), 10);
        }
    }

    public void CreateMap()
    {
        // Lays out the progress points in three rounds of i + 3 normal points plus one boss point.
        // That gives 4 + 5 + 6 = 15 points, with boss points at indexes 3, 8 and 14.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < i + 3; j++)
            {
                NodePointCtl.Create(false);
            }
            NodePointCtl.Create(true);
        }
        // Only the server or standalone mode requests the first monster row. Every instance then
        // focuses the monster row at index 0, which the setter turns into -1 if the row is still
        // empty.
        if (isServer || isStandaloneMode)
        {
            for (int i = 0; i < maxScene + 1; i++)
            {
                Invoke(NetMapNodeCreateEnemyPool, GameHelp.timeRanSeed, NetWorkIDManager.GetNewID);
            }
        }

        preGroup = monsterNodeGroup;
        monsterNodeGroup.preIndex = 0;
        CreateEnemyInfoList();
    }
    [NetEvent]
    private void NetMapNodeCreateEnemyPool(ArgsInfo info)
    {
        // Works like NetEnemyNodeCreate, except that it reseeds per node and does not set the
        // node's index.
        GameHelp.SetRanSeed(info.Next<int>());
        var node = MapNodeCtl.Create(enemyPool.GetRandom(true, true).obj, monsterNodeGroup);
        NetWorkIDManager.SetIDObject(info.Next<int>(), node);
    }
    public bool active
    {
        get
        {
            return gameObject.activeSelf;
        }
        // Also sets actionLock on every team1 character to the panel's new active state, so
        // characters are locked while the map is open.
        set
        {
            gameObject.SetActive(value);
            GameHelp.For(BattlePanelCtl.lastBattlePanel.team1.charaList, (chara, i) =>
            {
                chara.actionLock = gameObject.activeSelf;
                return true;
            });
        }
    }


    public static void Create()
    {
        // NetCreateMapPanel reseeds, creates the panel under the battle panel and registers it
        // under the ID. It then shows the panel and builds the map.
        InvokeNetMethod(NetCreateMapPanel, GameHelp.timeRanSeed, NetWorkIDManager.GetNewID);
    }
    [NetEvent]
    private static void NetCreateMapPanel(ArgsInfo info)
    {
        GameHelp.SetRanSeed(info.Next<int>());

        var ctl = PanelCtl.Create<MapPanelCtl>(BattlePanelCtl.lastBattlePanel);
        NetWorkIDManager.SetIDObject(info.Next<int>(), ctl);

        ctl.active = true;
        ctl.CreateMap();
    }

    /// <summary>
    /// Fills nodeInfoList with nodeCount - 1 room infos drawn with repeats allowed, then adds one
    /// Peace-type info last. Example: nodeCount 5 gives four random entries plus the Peace entry.
    /// </summary>
    void DistributionRoomType()
    {
        ObjectPool<MapNodeCtl.Info> pool = new ObjectPool<MapNodeCtl.Info>();
        pool.Add(new MapNodeCtl.Info("祭坛", MapNodeCtl.Type.Altar), 10);
        pool.Add(new MapNodeCtl.Info("任务", MapNodeCtl.Type.Task), 10);
        pool.Add(new MapNodeCtl.Info("NPC", MapNodeCtl.Type.NPC), 10);
        pool.Add(new MapNodeCtl.Info("宝箱", MapNodeCtl.Type.Treasure), 10);
        pool.Add(new MapNodeCtl.Info("商店", MapNodeCtl.Type.Peace), 10);
        for (int i = 0; i < nodeCount - 1; i++)
        {
            MapNodeCtl.Info info = pool.GetRandom().obj;
            nodeInfoList.Add(info);
        }
        nodeInfoList.Add(new MapNodeCtl.Info("商店", MapNodeCtl.Type.Peace));
    }

    public MapNodeGroup GetOtherGroup()
    {
        // Any row other than the monster row counts as the event row, so this toggles between the
        // two.
        if (preGroup == monsterNodeGroup)
            return eventNodeGroup;
        else
            return monsterNodeGroup;
    }

    void ClearEnemyInfoList()
    {
        // Destroys the widgets by looping over a copy, so changes ToDestroy makes to enemyInfoList
        // cannot disturb the loop. The list is cleared afterwards.
        List<EnemyInfoCtl> tempList = new List<EnemyInfoCtl>(enemyInfoList);
        GameHelp.For(tempList, (ctl, i) =>
        {
            ctl.ToDestroy();
            return true;
        });
        enemyInfoList.Clear();
    }
    void CreateEnemyInfoList()
    {
        // Does nothing unless the monster row has focus and a valid selection, which also guards
        // the list index below. Otherwise it creates one EnemyInfoCtl per entry of the selected
        // node's sumGroup.enemyInfoList, passing each entry's position.
        if (preGroup != monsterNodeGroup || monsterNodeGroup.preIndex == -1)
            return;
        var enemyGroup = monsterNodeGroup.list[monsterNodeGroup.preIndex].sumGroup;
        GameHelp.For(enemyGroup.enemyInfoList, (info, i) =>
        {
            var ctl = EnemyInfoCtl.Create(i, info);
            enemyInfoList.Add(ctl);
            return true;
        });
    }
    /// <summary>
    /// Carries the cursor position over, and the preIndex setter clamps it to the new row. Example:
    /// moving from monster index 3 to an event row of two nodes lands on index 1. The old row's
    /// _preIndex is written directly because the setter would clamp -1 up to 0. An empty target row
    /// keeps the current focus.
    /// </summary>
    public void SwapGroup(MapNodeGroup group)
    {
        if (preGroup != group)
        {
            if (group.list.Count > 0)
            {
                group.preIndex = preGroup.preIndex;
                preGroup._preIndex = -1;
                preGroup = group;
                Game.PlaySound("Tabs", "wav", 0.05f, 1.5f);
            }

            // The enemy info refresh runs only when the event row has nodes. Focus on the event
            // row clears the info, and focus on the monster row rebuilds it.
            if (eventNodeGroup.list.Count > 0)
            {
                if (preGroup != monsterNodeGroup)
                    ClearEnemyInfoList();
                else
                    CreateEnemyInfoList();
            }
        }
    }
    private void Update()
    {
        // Input comes from the server player's controller and is ignored while lockState is set.
        if (!lockState)
        {
            

            if (GameManager.serverPlayerCtl.KeyDownOnce(KeyEnum.Right))
            {
                // Comparing with the old value detects a real move. At either end the setter
                // clamps the index back, so no sound plays and no refresh happens.
                int preValue = preGroup.preIndex;
                preGroup.preIndex++;
                if (preValue != preGroup.preIndex)
                {
                    if (preGroup == monsterNodeGroup)
                    {
                        ClearEnemyInfoList();
                        CreateEnemyInfoList();
                    }
                    Game.PlaySound("Tabs", "wav", 0.05f, 1.5f);
                }
            }
            else if (GameManager.serverPlayerCtl.KeyDownOnce(KeyEnum.Left))
            {
                int preValue = preGroup.preIndex;
                preGroup.preIndex--;
                if (preValue != preGroup.preIndex)
                {
                    if (preGroup == monsterNodeGroup)
                    {
                        ClearEnemyInfoList();
                        CreateEnemyInfoList();
                    }

                    Game.PlaySound("Tabs", "wav", 0.05f, 1.5f);
                }
            }

            // Performs the same row switch as SwapGroup, toward whichever row GetOtherGroup
            // returns.
            if (GameManager.serverPlayerCtl.KeyDownOnce(KeyEnum.Up) || GameManager.serverPlayerCtl.KeyDownOnce(KeyEnum.Down))
            {
                var group = GetOtherGroup();
                if (group.list.Count > 0)
                {
                    group.preIndex = preGroup.preIndex;
                    preGroup._preIndex = -1;
                    preGroup = group;
                    Game.PlaySound("Tabs", "wav", 0.05f, 1.5f);
                }

                if (eventNodeGroup.list.Count > 0)
                {
                    if (preGroup != monsterNodeGroup)
                        ClearEnemyInfoList();
                    else
                        CreateEnemyInfoList();
                }
            }
            // Jump closes the map, which also unlocks the team's characters through the active
            // setter.
            if (GameManager.serverPlayerCtl.KeyDownOnce(KeyEnum.Jump))
            {
                Game.PlaySound("Cancel", "wav", 0.05f, 1.5f);
                active = false;
            }
            // Choosing needs a valid selection that is not the node recorded as lastMapNode.
            if (preGroup.preIndex != -1 && GameManager.serverPlayerCtl.ChoseKeyDownOnce())
            {
                if (MapNodeCtl.lastMapNode != preGroup.list[preGroup.preIndex])
                    Chose();
            }
        }
    }
    /// <summary>
    /// 确认
    /// </summary>
    public static void Chose()
    {
        // Shifts the node history: the old current node becomes lastMapNode, and the selected node
        // becomes current before it is built. The music change applies only to monster-row nodes
        // that are neither the boss nor closeNode.
        MapNodeCtl.lastMapNode = MapNodeCtl.preMapNode;
        MapNodeCtl.preMapNode = preGroup.list[preGroup.preIndex];
        preGroup.list[preGroup.preIndex].Build();
        if (preGroup == monsterNodeGroup && MapNodeCtl.preMapNode.info.type != MapNodeCtl.Type.Boss && !MapNodeCtl.preMapNode.closeNode)
            Game.SwapBGM("5", "mp3", 1, false);
    }
    /// <summary>
    /// One row of map nodes with its cursor. preIndex clamps any value to the range 0 to Count-1.
    /// On an empty list the clamp ends at -1, which the panel treats as no selection. _preIndex is
    /// public so that -1 can be stored without the clamp.
    /// </summary>
    public class MapNodeGroup
    {
        public float y;
        public List<MapNodeCtl> list = new List<MapNodeCtl>();
        public MapNodeGroup(float y)
        {
            this.y = y;
        }
        public int _preIndex = -1;
        public int preIndex
        {
            get
            {
                return _preIndex;
            }
            set
            {
                _preIndex = value;
                if (_preIndex < 0)
                    _preIndex = 0;
                else if (_preIndex > list.Count - 1)
                    _preIndex = list.Count - 1;
            }
        }
        /// <summary>
        /// Removes the node at node.index and shifts each later node's index down by one, keeping
        /// every index equal to its list position. This requires node.index to match its position
        /// beforehand.
        /// </summary>
        public void Remove(MapNodeCtl node)
        {
            list.RemoveAt(node.index);
            for (int i = node.index; i < list.Count; i++)
            {
                list[i].index--;
            }
        }
    }
}
/// <summary>
/// A weighted random pool. list holds the entries still available, and orgList holds every added
/// entry. When list runs empty, the next GetRandom refills it from orgList. allWeight and minWeight
/// change only in Add and are copied by Clone.
/// </summary>
public class ObjectPool<T>
{
    public EventInfo checkRepeatEvent;
    /// <summary>
    /// 池
    /// </summary>
    public List<ObjectInfo> list = new List<ObjectInfo>();
    List<ObjectInfo> orgList = new List<ObjectInfo>();
    /// <summary>
    /// 所有对象的权重之和
    /// </summary>
    float allWeight;
    /// <summary>
    /// 最大值
    /// </summary>
    float maxWeight = float.MinValue;
    float minWeight = float.MaxValue;
    /// <summary>
    /// Reads each weight from a public or non-public instance field named weightProperty, and the
    /// cast requires that field to be a float. Without such a field every weight is 1. Objects with
    /// weight 0 are skipped.
    /// </summary>
    public ObjectPool(IList<T> objList, string weightProperty = "weight")
    {
        Type type = typeof(T);
        var field = type.GetField(weightProperty, fieldBindingFlags);
        for (int i = 0; i < objList.Count; i++)
        {
            T obj = objList[i];
            float weight = 1;
            if (field != null)
                weight = (float)field.GetValue(obj);
            if (weight != 0)
                Add(obj, weight);
        }
    }
    public ObjectPool()
    {

    }
    /// <summary>
    /// Adds each value of the enum T with weight 1, but only when enumType is an enum type.
    /// </summary>
    public ObjectPool(Type enumType)
    {
        if (enumType.IsEnum)
        {
            Array objList = Enum.GetValues(typeof(T));
            for (int i = 0; i < objList.Length; i++)
            {
                var obj = (T)objList.GetValue(i);
                Add(obj);
            }
        }
    }
    /// <summary>
    /// Removes every entry matching the predicate from both lists. The i-- stops the loop from
    /// skipping the entry that shifts into the removed slot.
    /// </summary>
    public void Remove(RemoveAction action)
    {
        for (int i = 0; i < orgList.Count; i++)
        {
            var info = orgList[i];
            if (action(info.obj))
            {
                orgList.Remove(info);
                list.Remove(info);
                i--;
            }
        }
    }
    public delegate bool RemoveAction(T obj);
    public static System.Reflection.BindingFlags fieldBindingFlags
    {
        get
        {
            return System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        }
    }
    public class ObjectInfo
    {
        public T obj;
        public float weight;
        public float rate;
        public ObjectInfo(T obj, float weight)
        {
            this.obj = obj;
            this.weight = weight;
        }
    }
    /// <summary>
    /// Copies both lists into new List objects and copies the weight totals. Adding or removing in
    /// the clone therefore leaves the source's lists alone, though the ObjectInfo entries are
    /// shared.
    /// </summary>
    public ObjectPool<T> Clone()
    {
        return new ObjectPool<T>()
        {
            list = new List<ObjectInfo>(list),
            orgList = new List<ObjectInfo>(orgList),
            checkRepeatEvent = checkRepeatEvent,
            allWeight = allWeight,
            maxWeight = maxWeight,
            minWeight = minWeight
        };
    }
    /// <summary>
    /// Tracks the minimum and maximum weights and the running total. The same ObjectInfo goes into
    /// both list and orgList.
    /// </summary>
    public void Add(T obj, float weight = 1)
    {
        if (weight > maxWeight)
            maxWeight = weight;
        if (weight < minWeight)
            minWeight = weight;
        var info = new ObjectInfo(obj, weight);
        list.Add(info);
        orgList.Add(info);

        allWeight += weight;
    }
    public ObjectInfo GetRandom(bool notRepeat = false, bool certainResult = true)
    {
        // Tries candidates in random order and accepts each with probability weight / allWeight. A
        // rejected candidate is dropped from the trial copy. With certainResult the copy refills
        // whenever it runs out, so the loop continues until something is accepted; without it,
        // null is returned once each candidate has been rejected once. An empty pool also yields
        // null. allWeight counts every entry ever added.
        if (list.Count == 0)
            list = new List<ObjectInfo>(orgList);
        List<ObjectInfo> tempList = new List<ObjectInfo>(list);
        while (tempList.Count > 0)
        {
            int idx = GameHelp.Random(0, tempList.Count - 1);
            var info = tempList[idx];
            var dynamicRate = info.weight / allWeight;

            var curRate = GameHelp.Random(0f, 1f);
            if (dynamicRate >= curRate)
            {
                if (notRepeat)
                    list.Remove(info);
                return info;
            }
            else
            {
                tempList.RemoveAt(idx);
                if (certainResult && tempList.Count == 0)
                {
                    tempList = new List<ObjectInfo>(list);
                }
            }
        }
        return null;
    }
    public T GetRandom(ref float sumWeight, ref bool result, bool notRepeat = false)
    {
        // Treats sumWeight as a budget and each weight as a cost, returning a random entry it can
        // afford and deducting its cost. Example with equipPool and a budget of 100: drawing Mace
        // (80) leaves 20, and the next call fails at once because 20 is below minWeight 60.
        // Without notRepeat, checkRepeatEvent can still remove the winner when it returns true.
        if (sumWeight < minWeight)
        {
            result = false;
            return default(T);
        }
        if (list.Count == 0)
            list = new List<ObjectInfo>(orgList);
        List<ObjectInfo> tempList = new List<ObjectInfo>(list);
        while (tempList.Count > 0)
        {
            int idx = GameHelp.Random(0, tempList.Count - 1);
            var info = tempList[idx];

            if (sumWeight >= info.weight)
            {
                sumWeight -= info.weight;
                result = true;
                if (notRepeat)
                    list.Remove(info);
                else if (checkRepeatEvent != null && (bool)checkRepeatEvent.Invoke(info) == true)
                    list.Remove(info);
                return info.obj;
            }
            else
            {
                tempList.RemoveAt(idx);
            }
        }
        result = false;
        return default(T);
    }

    /// <summary>
    /// 获取直到所有符合条件的对象执行完毕
    /// </summary>
    public void GetRandom(float sumWeight, EventInfo eventInfo, bool notRepeat = false)
    {
        // Keeps drawing until nothing is affordable, invoking eventInfo with each object and
        // clearing its parameters between calls. The budget is a local copy updated through ref,
        // so the caller's value does not change.
        while (true)
        {
            bool result = false;
            T obj = GetRandom(ref sumWeight, ref result, notRepeat);
            if (!result)
                break;
            eventInfo.Invoke(obj);
            eventInfo.ClearInvokeParams();
        }
    }
}
