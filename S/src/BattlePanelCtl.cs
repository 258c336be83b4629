/*
 * Runs one battle scene. Start loads Scene1, optionally hooks a task type found by reflection,
 * sets up a single local player in standalone mode, then lets the server or standalone instance
 * spawn the player characters. It then shows either the first-play weapon tutorial or a chest and
 * portal. Each frame Update ticks the tasks and teams, checks whether all players are down,
 * refreshes enemy and teammate targets twice a second, handles editor hotkeys and starts item
 * pickups for team1. CreateChara is a static network event that works through lastBattlePanel, so
 * OnAwake must have run first. CallDestroy removes characters, scene objects, items and tasks.
 */
using S.Serialize;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class BattlePanelCtl : PanelCtl
{
    /// <summary>
    /// Set in OnAwake; the static network handlers reach the live panel only through this.
    /// </summary>
    public static BattlePanelCtl lastBattlePanel;

    /// <summary>
    /// The initializer bypasses the setter, so difficultyLevelName and difficultyLevelRate stay
    /// unset until the property is first assigned.
    /// </summary>
    public static float _difficultyLevel = 100;
    public static float difficultyLevel
    {
        get
        {
            return _difficultyLevel;
        }

        set
        {
            _difficultyLevel = value;
            // The brackets are checked in order: up to 4 is easy, up to 5 "difLevelNomal", up to
            // 25 hard, and above that "difLevelLimit"; for example, 10 is hard with rate 10 * 0.02
            // = 0.2.
            if (_difficultyLevel <= 4)
            {
                difficultyLevelName = "difLevelEasy";
            }
            else if (_difficultyLevel <= 5)
            {
                difficultyLevelName = "difLevelNomal";
            }
            else if (_difficultyLevel <= 25)
            {
                difficultyLevelName = "difLevelHard";
            }
            else difficultyLevelName = "difLevelLimit";
            GameManager.instance.difLevelText.text = GameManager.languagePack.uiInfo.kvInfoDic[difficultyLevelName].value;
            difficultyLevelRate = difficultyLevel * 0.02f;

        }
    }

    public static string difficultyLevelName;
    public static float difficultyLevelRate;
    public bool battlePause;

    public Transform skillIconRoot;
    public SortedList<int, CharaCtl> charaDic = new SortedList<int, CharaCtl>();
    public TeamManagerCtl team1 = new TeamManagerCtl(1);
    public TeamManagerCtl team2 = new TeamManagerCtl(2);
    /// <summary>
    /// The game-over check in Update fires only while this list is empty.
    /// </summary>
    public List<CharaCtl> playerSaveList = new List<CharaCtl>();
    /// <summary>
    /// Filled with team1 and team2 in OnAwake; CallDestroy and GetEnemyTeam depend on it holding
    /// exactly these two.
    /// </summary>
    public List<TeamManagerCtl> teamList = new List<TeamManagerCtl>();
    List<RoomInfo> roomInfoList = new List<RoomInfo>();
    List<SceneObjCtl> sceneCtlList = new List<SceneObjCtl>();
    MethodInfo taskCreatePoolMethodInfo;
    MethodInfo taskUpdateMethodInfo;

    /// <summary>
    /// Pairs a floor position with a room name; both constructors set the same two fields.
    /// </summary>
    private struct RoomInfo
    {
        public Vector2 position;
        public string room;

        public RoomInfo(Vector2 position, string room)
        {
            this.room = room;
            this.position = position;
        }

        public RoomInfo(float x, float y, string room)
        {
            this.room = room;
            position = new Vector2(x, y);
        }

    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the lists being walked are not changed by
    /// these calls.
    /// </summary>
    public void CallDestroy()
    {
        foreach (TeamManagerCtl teamCtl in teamList)
        {
            for (int i = 0; i < teamCtl.charaList.Count; i++)
            {
                Destroy(teamCtl.charaList[i].gameObject);

            }
        }

        foreach (SceneObjCtl obj in sceneCtlList)
        {
            Destroy(obj.gameObject);
        }

        foreach (ItemCtl item in ItemCtl.itemList)
        {
            Destroy(item.gameObject);
        }
        if (enemyUICtl != null) Destroy(enemyUICtl.gameObject);
        GameManager.ClearAllTask();
        Destroy(gameObject);
    }

    public override void OnAwake()
    {
        lastBattlePanel = this;
        teamList.Add(team1);
        teamList.Add(team2);
    }


    public TeamManagerCtl GetEnemyTeam(TeamManagerCtl teamCtl)
    {
        // Any team number other than 1 is treated as team 2, so its enemy is team1.
        if (teamCtl.team == 1) return team2;
        else return team1;
    }

    public CharaInfoUICtl enemyUICtl { get; set; }


    private void OnGUI()
    {
    
    }

    /// <summary>
    /// Value is stored as the item's Weight and PoolID is fixed at 1. When the spawn animation
    /// finishes, the chest plays Drop, and Drop's "effect" event plays the landing sound and dust
    /// at the chest's position.
    /// </summary>
    public static void CreateTreasure(Vector3 position, string name = "SeniorTreasureChest", float value = 0, string valueTag = "")
    {
        var itemCtl = ItemCtl.Create(position, name, 1);
        itemCtl.valueTag = valueTag;
        itemCtl.itemBase.info.SetFloat("Weight", value);
        itemCtl.itemBase.info.SetFloat("PoolID", 1);
        itemCtl.aniPlayer.startEndEvent = new EventInfo(new GeneralEvent((e) => {
            itemCtl.aniPlayer.Play("Drop");
            itemCtl.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((__e) => {
                // The item arrives as event parameter 0, passed in when the event was added.
                var item = __e.GetParams<ItemCtl>(0);
                Game.PlaySound("Drop", "wav", item.transform.position, 0.3f, 1.2f);
                EffectCtl.Create(item.transform.position, "ParSys/Dust");
            }), "effect", e.GetParams<ItemCtl>(0)));
        }), "", itemCtl);
    }

    public void CreateCharaGroup()
    {
        foreach (var data in GameManager.instance.playerDic)
        {
            // A random direction scaled by 3 with y zeroed, so each player spawns within distance
            // 3 of the origin.
            Vector3 generatePosition = GameHelp.GetFullAngleNormalizedV3() * 3;
            generatePosition.y = 0;
            // Three fresh network IDs are made here and passed along, so CreateChara registers the
            // character, its AI constructor object and its aimMove under these exact IDs; the
            // poolID is used as the player ID and must match the player's key in playerDic.
            Invoke(CreateChara, generatePosition, data.poolID, NetWorkIDManager.GetNewID, NetWorkIDManager.GetNewID, NetWorkIDManager.GetNewID);
        }
    }

    [NetEvent]
    public static void CreateChara(ArgsInfo info)
    {
        var generatePosition = info.Get<Vector3>(0);
        var playerID = info.Get<int>(1);
        var charaNetWorkID = info.Get<int>(2);
        var charaCtlNetWorkID = info.Get<int>(3);
        var aimMoveNetWorkID = info.Get<int>(4);

        var playerCtl = lastBattlePanel.team1.CreateChara(generatePosition, "Chara");

        if (playerID == GameManager.myPlayerID)
        {
            playerCtl.uiBindCtl = CharaInfoUICtl.Create(playerCtl, "Player");
            playerCtl.uiBindCtl.rectTransfrom.anchoredPosition = new Vector2(0, 0);
            GameManager.instance.cameraLockCtl.AddBind(playerCtl.transform);
        }
        BackpackUICtl.Create(playerCtl);
        playerCtl.playerID = playerID;
        playerCtl.DressUpEquip("SoldierArmor", 3);
        var equip = playerCtl.DressUpEquip("Sword", 0);
        playerCtl.DressUpEquip("WoodShield", 3);
        playerCtl.modelPrefix = "W&S_";
        // After the spawn animation the idle loop becomes the prefixed name, for example
        // "W&S_Idle".
        playerCtl.aniPlayer.startEndEvent = new EventInfo(new GeneralEvent((e) => {
            playerCtl.aniPlayer.SetDefault(playerCtl.modelPrefix + "Idle");
        }));
        playerCtl.SetPartsSprite("Head", Game.Spt("Parts/Chara/NewChara@headD1"));
        playerCtl.SetPartsSprite("Hair", null);

        playerCtl.info.name = GameManager.instance.playerDic[playerID].name;

        NetWorkIDManager.SetIDObject(charaNetWorkID, playerCtl);
        // Both AI ID fields take the same value, while the object registered under it is the AI's
        // constructorObj.
        playerCtl.ai.netID = playerCtl.ai.netWorkID = charaCtlNetWorkID;
        NetWorkIDManager.SetIDObject(charaCtlNetWorkID, playerCtl.ai.constructorObj);
        NetWorkIDManager.SetIDObject(aimMoveNetWorkID, playerCtl.aimMove);

        playerCtl.controler = GameManager.instance.playerControlerList[playerID];
        playerCtl.controler.playerID = playerID;
        // The game-over check is armed only after a character exists, so the empty team1 at scene
        // start does not end the game.
        if (GameManager.isServer)
        {
            checkPlayerAce = true;
        }
    }

    void Start()
    {

        MapPanelCtl.DistributionPool();
        SceneCtl.SwapNewScene("Scene1");

        // The task type is found by name through reflection; when it is absent, task pools and
        // task updates are skipped. CreatePool and Update are invoked as static methods with no
        // arguments.
        var taskType = SerializeHelp.GetAssemblyType("S.Item", "S.Item.Task");
        if (taskType != null)
        {
            taskCreatePoolMethodInfo = taskType.GetMethod("CreatePool");
            taskCreatePoolMethodInfo.Invoke(null, null);
            taskUpdateMethodInfo = taskType.GetMethod("Update");
        }
        if (GameManager.isStandaloneMode)
        {
            // Standalone mode builds one local player with ID 1 and poolID 1, so
            // CreateCharaGroup's poolID lookup matches the playerDic key 1.
            PlayerInfo playerInfo = new PlayerInfo();
            playerInfo.name = "Player";
            playerInfo.poolID = 1;
            GameManager.self = playerInfo;
            GameManager.myPlayerID = 1;
            GameManager.instance.playerControlerList[1] = GameManager.player1Ctl;
            GameManager.instance.playerDic.Add(1, playerInfo);
            GameManager.serverPlayerCtl = GameManager.player1Ctl;
            checkPlayerAce = true;
        }
        // Clients skip this and receive their characters through the CreateChara network event.
        if (GameManager.isStandaloneMode || GameManager.isServer)
        {
            CreateCharaGroup();
        }

        var firstPlay = Game.PSM("Guide").Get<bool>("FirstPlayGame");
        // The tutorial runs only on a first standalone play: Shield and Use stay locked until the
        // second weapon is picked up.
        if (firstPlay && GameManager.isStandaloneMode)
        {
            //剑
            var itemCtl1 = ItemCtl.Create(Vector3.zero, "Dagger");
            GameManager.player1Ctl.AddLockKey(KeyEnum.Shield);
            GameManager.player1Ctl.AddLockKey(KeyEnum.Use);
            var msgCtl1 = MsgFrameCtl.Create(itemCtl1.collider, "你可以同时装备三把武器, 现在，请靠近这里，直到弹出武器说明，然后使用【" +
                GameManager.player1Ctl.GetKeyName(KeyEnum.AttackA) +
                GameManager.player1Ctl.GetKeyName(KeyEnum.AttackB) +
                GameManager.player1Ctl.GetKeyName(KeyEnum.AttackC) +
                "】中的任意按键拾取! ");

            // Each hint frame is passed as event parameter 0, so the pickup handler can destroy
            // the hint that pointed at that item.
            itemCtl1.pickUpEvent = new EventInfo(new GeneralEvent((e) => {
                Destroy(e.GetParams<MsgFrameCtl>(0).gameObject);
                //枪
                var itemCtl2 = ItemCtl.Create(Vector3.zero, "Glaive");
                var msgCtl2 = MsgFrameCtl.Create(itemCtl2.collider, " 还有一把，别落下什么。");
                itemCtl2.pickUpEvent = new EventInfo(new GeneralEvent((_e) => {
                    GameManager.player1Ctl.ClearLockKey();
                    Destroy(_e.GetParams<MsgFrameCtl>(0).gameObject);
                    var msgCtl = MsgFrameCtl.Create(team1.charaList[0].shapeCollider, "OK, 打开箱子，带上里面的东西，可以出发了");
                    msgCtl.GoneByTime(3.5f);
                    // Clearing the flag makes later runs take the else branch, which gives the
                    // same chest and portal without the tutorial.
                    Game.PSM("Guide").Set("FirstPlayGame", false);
                    MapNodeCtl.CreatePortal();
                    CreateTreasure(Vector3.zero, "LowTreasureChest", 100);
                }), "", msgCtl2);
            }), "", msgCtl1);
        }
        else
        {
            string equip = "Dagger Glaive";
            // Without the tutorial, the chest carries both tutorial weapon names in its valueTag.
            CreateTreasure(Vector3.zero, "LowTreasureChest", 100, equip);
            MapNodeCtl.CreatePortal();
        }
    }

    /// <summary>
    /// Static, so it survives panel recreation; it is cleared after one menu call so the game-over
    /// menu fires once.
    /// </summary>
    static bool checkPlayerAce;

    [NetEvent]
    static void NetCallMenu(ArgsInfo info)
    {
        GameManager.instance.CallMenu();
    }

    public bool actLock;
    float findEnemyUpdateTimer = 0;
    float lastAtk = 5;
    CDTimer cdTimer = new CDTimer(5f);



    void Update()
    {
        // Only the authority checks for game over: team1 has no players left and playerSaveList is
        // empty.
        if (isServer||isStandaloneMode)
        {
            if (checkPlayerAce)
            {
                if (team1.playerCount == 0)
                {
                    if (playerSaveList.Count == 0)
                    {
                        InvokeNetMethod(NetCallMenu);
                        checkPlayerAce = false;
                    }
                }
            }
        }

        if(taskUpdateMethodInfo != null)taskUpdateMethodInfo.Invoke(null, null);
        team1.Renew();
        team2.Renew();

        // Editor-only debug keys: V spawns a chest of weight 200, F3 zeroes team2's hp, G adds 100
        // gold to team1, F1 and F2 swap the language, F4–F6 put a buff with float.MaxValue
        // duration on a random team2 character, F7 shows the map, and X and Z spawn enemies or
        // allies.
        if (Game.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.V))
            {
                MapNodeCtl.preMapNode.CreateTreasure("SeniorTreasureChest", 200);
            }

            if (Input.GetKeyDown(KeyCode.F3))
            {
                foreach (var chara in team2.charaList)
                {
                    chara.info.hp = 0;
                }
            }

            if (Input.GetKeyDown(KeyCode.G))
            {
                foreach (var player in team1.charaList)
                {
                    player.info.gold += 100;
                }
            }

            if (Input.GetKeyDown(KeyCode.F1))
            {
                GameManager.instance.SwapLanguagePack("Chinese");
            }
            if (Input.GetKeyDown(KeyCode.F2))
            {
                GameManager.instance.SwapLanguagePack("English");
            }

            if (Input.GetKeyDown(KeyCode.F4))
            {
                BuffCtl.Create(team2.GetRandomChara(), "Wind", 1, float.MaxValue);
            }
            if (Input.GetKeyDown(KeyCode.F5))
            {
                BuffCtl.Create(team2.GetRandomChara(), "Division", 1, float.MaxValue);
            }
            if (Input.GetKeyDown(KeyCode.F6))
            {
                BuffCtl.Create(team2.GetRandomChara(), "Inflammation", 1, float.MaxValue);
            }
            if (Input.GetKeyDown(KeyCode.F7))
            {
                if (MapPanelCtl.lastMapPanelCtl == null)
                {
                    MapPanelCtl.Create();
                }
                else
                {
                    MapPanelCtl.lastMapPanelCtl.active = true;
                }
            }
            if (Input.GetKeyDown(KeyCode.X))
            {
                cdTimer.cdTime = GameHelp.Random(5f, 30f);
                string[] iceCharaName = { "IceGolem" };
                for (int i = 0; i < GameHelp.Random(1, 1); i++)
                {
                    int randomValue = GameHelp.Random(0, iceCharaName.Length - 1);
                    // A random direction with y zeroed, scaled by a random 2 to 8, places the
                    // spawn around the origin.
                    Vector3 generatePosition = GameHelp.GetFullAngleNormalizedV3();
                    generatePosition.y = 0;
                    generatePosition *= GameHelp.Random(2, 8);
                    team2.CreateChara(generatePosition, iceCharaName[randomValue], true, string.Empty, 5);
                }
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                cdTimer.cdTime = GameHelp.Random(5f, 30f);
                string[] charaName = { "SkeletonGeneral" };
                for (int i = 0; i < GameHelp.Random(1, 1); i++)
                {
                    int randomValue = GameHelp.Random(0, charaName.Length - 1);
                    Vector3 generatePosition = GameHelp.GetFullAngleNormalizedV3();
                    generatePosition.y = 0;
                    generatePosition *= GameHelp.Random(2, 8);
                    team1.CreateChara(generatePosition, charaName[randomValue], true, string.Empty, 5);
                }
            }
        }

        // Target search is throttled: once more than 0.5 s has accumulated it runs and resets, and
        // the triggering frame adds no delta.
        if (findEnemyUpdateTimer > 0.5f)
        {
            findEnemyUpdateTimer = 0;
            team1.FindEnemyWithTeam(team2);
            team2.FindEnemyWithTeam(team1);

            team1.FindTeamRecentTeammates();
            team2.FindTeamRecentTeammates();
        }
        else findEnemyUpdateTimer += Time.deltaTime;


        for (int i = 0; i < ItemCtl.itemList.Count; i++)
        {
            var item = ItemCtl.itemList[i];
            // Destroyed Unity objects compare equal to null, so they are removed here; i-- keeps
            // the next item from being skipped.
            if (item == null)
            {
                ItemCtl.itemList.RemoveAt(i);
                i--;
            }
            else if (item.gameObject.activeSelf)
            {
                for (int j = 0; j < team1.charaList.Count; j++)
                {
                    var chara = team1.charaList[j];
                    // Only living, non-summoned team1 characters can interact, and only with
                    // unlocked items.
                    if (chara != null && chara.isLiving && !item.lockState && !chara.isSummonedUnit)
                    {
                        var nPos = chara.transform.position - item.transform.position;
                        // Pickup range is the full 3D distance between character and item.
                        if (nPos.magnitude < item.pickUpDistance)
                        {
                            if (chara.controler != null)
                            {

                                if (chara.ground)
                                {
                                    if (chara.CheckAniName("Move") || chara.CheckAniName("Idle"))
                                    {

                                        // Returns the free equipment slot, or -1 when none is
                                        // free; with -1 the item's info is shown instead, unless
                                        // the backpack is open.
                                        int index = chara.EquipDownOnce();
                                        if (index != -1)
                                        {
                                            chara.controler.Reset();
                                            // The held sprite comes from the item name; an item
                                            // named Dagger loads "Icon/Item@Dagger".
                                            chara.GetPart("Catch").render.sprite = Game.Spt("Icon/Item@" + item.itemBase.name);
                                            chara.aniPlayer.Play("PickUp");
                                            chara.aniPlayer.speed = 1;
                                            chara.aimMove.move = false;
                                            chara.aniPlayer.AddEvent(new EventInfo(new GeneralEvent((e) => {
                                                var charaCtl = e.GetParams<CharaCtl>(0);
                                                var itemCtl = e.GetParams<ItemCtl>(1);
                                                // The character may be destroyed before the "pickUp"
                                                // animation event fires; the null check then leaves
                                                // the item on the ground.
                                                if (charaCtl != null)
                                                {
                                                    itemCtl.PickUpByChara(charaCtl, index);
                                                }
                                            }), "pickUp", chara, item));
                                            // Ends the whole Update for this frame, so at most one
                                            // pickup starts per frame and the remaining items wait
                                            // until the next frame.
                                            return;
                                        }
                                        else if(!chara.backpackCtl.openState)
                                        {
                                            item.InfoEnable(chara);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Out of range, the item's info for this character is hidden.
                            item.InfoDisable(chara);
                        }
                    }
                }
            }
        }
    }

    public static BattlePanelCtl Create(PanelCtl parent = null, EventInfo eventInfo = null)
    {
        // Without a parent, the panel attaches to the UI root.
        if (parent == null) parent = GameManager.UIRootPanelCtl;
        var battlePanelCtl = Game.Instantiate<BattlePanelCtl>(Game.UIObj("BattlePanel"));
        battlePanelCtl.BaseSet(parent, eventInfo);
        return battlePanelCtl;
    }


    public class ActActiveInfo
    {
        public bool actLock;
        public CharaCtl charaCtl;
        public TeamManagerCtl teamManagerCtl;
        public int charaIndex;
    }

    public ActActiveInfo actActiveInfo = new ActActiveInfo();

}
