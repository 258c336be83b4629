/*
 * Integration tests that boot the game on fresh data, start a run with the title's start button,
 * drive it with scripted commands (click, key, hold and release, frames) through StartTests.Run,
 * and check the outcome through Commands.Show and static controller fields. StartRun is the shared
 * entry point: it writes the guide's FirstPlayGame flag before booting, and that flag selects
 * either the normal start with a portal and chest or the tutorial. Map progress lives in statics
 * such as MapPanelCtl and MapNodeCtl.preMapNode, so Dispose tears the map and scene down after
 * each test, and the assembly disables parallel tests so runs never overlap.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// A run from the title's start, on the scene that start/ builds (see StartTests).
/// </summary>
public class BattleTests : IDisposable
{
    /// <summary>
    /// Path of the battle panel instance under UIRoot; clicks into its pause menu are built from
    /// it.
    /// </summary>
    const string battle = "UIRoot/BattlePanel(Clone)";

    /// <summary>
    /// The map's state is static, as in one run of the program: a test that leaves a map clears it.
    /// </summary>
    public void Dispose()
    {
        if (MapPanelCtl.lastMapPanelCtl != null) MapPanelCtl.lastMapPanelCtl.CallDestroy();
        Scene.Quit();
    }

    /// <summary>
    /// Boots on fresh data, the guide's first-play flag set as given, and starts a run.
    /// </summary>
    internal static CharaCtl StartRun(bool firstPlay)
    {
        // Quitting first lets one test call StartRun twice, as the first Fact does, and still
        // start from an empty scene.
        Scene.Quit();
        string dir = StartTests.NewData();
        // The paths are pointed at the fresh directory before the guide prefs are saved, so the
        // flag is written into this run's data.
        EngineLoop.SetPaths(dir, dir, false);
        var guide = new PrefsSaveManager("Guide");
        guide.Set("FirstPlayGame", firstPlay);
        guide.Save();
        StartTests.Boot(dir);
        // Thirty frames after the start click let the battle panel appear; the first character of
        // team1 is the player.
        StartTests.Run("click UIRoot/TitlePanel(Clone)/Buttons/StartGameBtn", "frames 30");
        return BattlePanelCtl.lastBattlePanel.team1.charaList[0];
    }

    [Fact]
    public void StartOpensTheBattleWithPlayerHudAndChestOrTutorial()
    {
        var chara = StartRun(false);
        string shown = Commands.Show();
        foreach (var part in new[] { "BattlePanel(Clone)", "CharaInfoUIPlayer(Clone)", "Coin \"0\"", "HpBind", "Scene1(Clone)", "Portal(Clone)", "TreasureChest(Clone)" })
            Assert.Contains(part, shown);
        Assert.Equal(new[] { "Sword" }, chara.weponList.ConvertAll(e => e.equipName));
        Assert.Equal("SoldierArmor", chara.clothEquip.equipName);
        Assert.Equal("WoodShield", chara.shieldEquip.equipName);

        // The second run, with the first-play flag set, opens the tutorial message instead of the
        // chest and portal.
        StartRun(true);
        shown = Commands.Show();
        Assert.Contains("MsgFrame(Clone)", shown);
        Assert.DoesNotContain("TreasureChest", shown);
        Assert.DoesNotContain("Portal(Clone)", shown);
        // itemList can hold null entries, hence the filter; the newest real item must be the
        // tutorial's Dagger.
        Assert.Equal("Dagger", ItemCtl.itemList.FindLast(i => i != null).itemBase.name);
    }

    [Fact]
    public void HoldingRightMovesThePlayerAlongTheFloor()
    {
        var chara = StartRun(false);
        float x = chara.transform.position.x;
        StartTests.Run("hold D", "frames 60", "release D", "frames 5");
        // Sixty frames holding D must carry the player more than 2 units to the right; the message
        // shows x before and after.
        Assert.True(chara.transform.position.x > x + 2, "x " + x + " -> " + chara.transform.position.x);
        Assert.True(chara.ground);
        Assert.InRange(chara.transform.position.y, -0.01f, 0.06f);
    }

    [Fact]
    public void EscapePausesResumeRunsAndBackToTitleClearsTheRun()
    {
        StartRun(false);
        StartTests.Run("key Escape", "frames 2");
        // Escape pauses by setting timeScale to 0, and Resume sets it back to 1.
        Assert.Equal(0, Time.timeScale);
        StartTests.Run("click " + battle + "/MenuPanel(Clone)/Resume", "frames 2");
        Assert.Equal(1, Time.timeScale);
        Assert.DoesNotContain("MenuPanel", Commands.Show());
        StartTests.Run("key Escape", "frames 2", "click " + battle + "/MenuPanel(Clone)/BackToTitle", "frames 2");
        string shown = Commands.Show();
        Assert.Contains("TitlePanel(Clone)", shown);
        foreach (var part in new[] { "BattlePanel", "CharaInfoUI", "Scene1", "Chara", "Portal", "Treasure" })
            Assert.DoesNotContain(part, shown);
    }

    /// <summary>
    /// Runs frames, downing every enemy each second, until the chosen room is closed.
    /// </summary>
    static void ClearRoom()
    {
        // Runs at most 40 batches of 60 frames; each batch zeroes every enemy's hp, so waves that
        // spawn later also fall, and the loop stops once the room is closed.
        for (int i = 0; i < 40 && !MapNodeCtl.preMapNode.closeNode; i++)
        {
            StartTests.Run("frames 60");
            foreach (var e in BattlePanelCtl.lastBattlePanel.team2.charaList) e.info.hp = 0;
        }
        Assert.True(MapNodeCtl.preMapNode.closeNode);
    }

    internal static void ToPortal(CharaCtl chara)
    {
        // Placing the player on the portal opens the map within 10 frames and locks his actions.
        chara.transform.position = SceneCtl.lastSceneCtl.portalPos.transform.position;
        StartTests.Run("frames 10");
        Assert.Contains("MapPanel(Clone)", Commands.Show());
        Assert.True(chara.actionLock);
    }

    /// <summary>
    /// Four rooms from the monster row, each chosen with the direction keys and the attack key: the
    /// fourth is the boss, and clearing it advances the floor; between them, the event row's room.
    /// </summary>
    [Fact]
    public void PortalOpensTheMapAndChosenRoomsLeadToTheBossAndTheNextFloor()
    {
        var chara = StartRun(false);
        var row = MapPanelCtl.monsterNodeGroup;
        for (int room = 0; room < 4; room++)
        {
            if (room == 1)
            {
                // The first cleared room adds one to the event row: Up switches to it.
                ToPortal(chara);
                // W selects the event row, J enters the room, and 200 frames let it load; the
                // expected item follows the room type, for example Peace gives SellingPlatform and
                // NPC gives Elder.
                StartTests.Run("key W", "key J", "frames 200");
                var type = MapNodeCtl.preMapNode.info.type;
                string item = type == MapNodeCtl.Type.Peace ? "SellingPlatform" : type == MapNodeCtl.Type.NPC ? "Elder" : type == MapNodeCtl.Type.Altar ? "Altar" : "SeniorTreasureChest";
                Assert.Contains(ItemCtl.itemList, i => i != null && i.itemBase.name == item);
            }
            ToPortal(chara);
            // If the map opens on another row, S moves down to the monster row.
            if (MapPanelCtl.preGroup != row) StartTests.Run("key S");
            int node = row.list.FindIndex(n => !n.closeNode);
            // Steps from the current index to the first open node one key at a time, D to the
            // right and A to the left; from index 0 to node 2 this presses D twice.
            for (int i = row.preIndex; i != node; i += Math.Sign(node - i)) StartTests.Run(node > i ? "key D" : "key A");
            StartTests.Run("key J", "frames 200");
            Assert.False(MapPanelCtl.lastMapPanelCtl.active);
            Assert.Same(row.list[node], MapNodeCtl.preMapNode);
            if (room == 3) Assert.Equal(MapNodeCtl.Type.Boss, MapNodeCtl.preMapNode.info.type);
            var team2 = BattlePanelCtl.lastBattlePanel.team2.charaList;
            Assert.NotEmpty(team2);
            // A HashSet of the same size as the list means no enemy appears twice in team2.
            Assert.Equal(team2.Count, new System.Collections.Generic.HashSet<CharaCtl>(team2).Count);
            ClearRoom();
            StartTests.Run("frames 60");
        }
        // Clearing the boss, the fourth room, raises the floor to 2, and the map's label shows
        // "2".
        Assert.Equal(2, MapPanelCtl.floor);
        Assert.Equal("2", MapPanelCtl.lastMapPanelCtl.floorLabel.text);
    }

    /// <summary>
    /// With only a monster dearer than the 20 points a wave keeps back, dissimilations could leave a wave
    /// with none, and its room never ended.
    /// </summary>
    [Fact]
    public void EveryWaveDrawsAMonsterSoTheRoomEndsWithPortalAndChest()
    {
        // The pool is replaced with one holding only a Golem, weighted 60.
        MapPanelCtl.enemyStrPool = new ObjectPool<string>();
        MapPanelCtl.enemyStrPool.Add("Golem", 60);
        try
        {
            var chara = StartRun(false);
            ToPortal(chara);
            foreach (var node in MapPanelCtl.monsterNodeGroup.list)
                Assert.All(node.enemyGroupList, g => Assert.NotEmpty(g.enemyStrList));
            StartTests.Run("key J", "frames 200");
            Predicate<ItemCtl> chest = i => i != null && i.itemBase.name.EndsWith("TreasureChest");
            int chests = ItemCtl.itemList.FindAll(chest).Count;
            Assert.DoesNotContain("Portal(Clone)", Commands.Show());
            ClearRoom();
            StartTests.Run("frames 60");
            Assert.Contains("Portal(Clone)", Commands.Show());
            Assert.True(ItemCtl.itemList.FindAll(chest).Count > chests);
        }
        finally
        {
            // A new empty pool is set even when an assertion fails, so later tests do not inherit
            // the Golem-only pool.
            MapPanelCtl.enemyStrPool = new ObjectPool<string>();
        }
    }

    [Fact]
    public void AGroupKeepsCountOfTheDissimilationsItsPointsPayFor()
    {
        MapPanelCtl.DistributionPool();
        var pool = new ObjectPool<string>();
        pool.Add("Slime", 10);
        for (int seed = 0; seed < 8; seed++)
        {
            GameHelp.SetRanSeed(seed);
            var group = new MapNodeCtl.EnemyGroup(170, pool);
            // The group's 170 points must be spent exactly, at 50 per dissimilation and 10 per
            // Slime; for example 2 dissimilations (100) and 7 Slimes (70) make 170, and each of
            // the eight seeds gives another draw.
            Assert.Equal(170, group.disCount * 50 + group.enemyStrList.Count * 10);
        }
    }

    [Fact]
    public void WhenThePlayerIsDownThePauseMenuOpensAndBackToTitleLeavesNothing()
    {
        var chara = StartRun(false);
        var enemy = BattlePanelCtl.lastBattlePanel.team2.CreateChara(Vector3.one, "Slime");
        // An enemy with its info UI is added so that BackToTitle is also shown to remove enemy
        // HUDs.
        BattlePanelCtl.lastBattlePanel.enemyUICtl = CharaInfoUICtl.Create(enemy, "Enemy");
        ToPortal(chara);
        chara.info.hp = 0;
        StartTests.Run("frames 10");
        // Ten frames after the player's hp reaches 0, the pause menu has opened and timeScale is
        // 0.
        Assert.Equal(0, Time.timeScale);
        StartTests.Run("click " + battle + "/MenuPanel(Clone)/BackToTitle", "frames 70");
        Assert.Equal(0, GameManager.objRoot.childCount);
        // Compared with ==, which a destroyed Unity object satisfies even though the reference
        // itself is not null.
        Assert.True(SceneCtl.lastSceneCtl == null);
        Assert.Contains("TitlePanel(Clone)", Commands.Show());
        Assert.DoesNotContain("CharaInfoUI", Commands.Show());

        // A second run's map starts afresh: its progress dots are its own.
        StartTests.Run("click UIRoot/TitlePanel(Clone)/Buttons/StartGameBtn", "frames 30");
        ToPortal(BattlePanelCtl.lastBattlePanel.team1.charaList[0]);
        // The second map shows 15 progress dots, so none of the first run's dots remain.
        Assert.Equal(15, NodePointCtl.ctlList.Count);
    }

    [Fact]
    public void AttackSpeedReadsBackAndBoxesArrowsAndPlacesFollowTheirArguments()
    {
        var chara = StartRun(false);
        chara.info.atkSpeed = 2;
        Assert.Equal(2, chara.info.atkSpeed, 3);

        var effect = EffectCtl.Create(chara.transform, Vector3.zero, "EarlyWarning2");
        Assert.NotNull(effect.AddAtkBoxEvent(new CharaCtl.AtkBoxEventParamsInfo("EarlyWarning"), chara));

        var team2 = BattlePanelCtl.lastBattlePanel.team2;
        var a = team2.CreateChara(chara.transform.position + new Vector3(3, 0, 0), "Slime", true);
        var b = team2.CreateChara(chara.transform.position + new Vector3(-3, 0, 0), "Slime", true);
        // Enemy a stands 3 units to the player's right; the position behind it, as seen from the
        // player, lies further right than a.
        Assert.True(chara.BackRelativeLocalPosition(a).x > a.transform.localPosition.x);
        StartTests.Run("frames 30");
        float hpA = a.info.hp, hpB = b.info.hp;
        chara.AddArrowCtlEvent("Dagger", a.shapeCollider.bounds.center, "", "FireBreak", 1);
        chara.AddArrowCtlEvent("Dagger", b.shapeCollider.bounds.center, "", "FireBreak", 2);
        StartTests.Run("frames 3");
        Assert.True(hpA > a.info.hp, "no hit");
        // The arrows differ only in their last argument, 1 and 2, and b loses twice the health a
        // loses, to two places.
        Assert.Equal(2 * (hpA - a.info.hp), hpB - b.info.hp, 2);

        chara.CreateLastEquip(ItemCtl.Create(chara.transform.position, "Coin"), chara.shieldEquip);
        // CreateLastEquip drops the shield's item, which becomes the newest entry in itemList.
        Assert.Same(chara.shieldEquip.itemBase, ItemCtl.itemList.FindLast(i => i != null).itemBase);
    }
}
