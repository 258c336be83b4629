/*
 * Plays whole runs through key scripts and frame waits, then checks items through the player's
 * stats, lists and the UI text dump from Commands.Show. Each test starts with StartRun. It then
 * drops items with Place or loads a special room with OpenRoom, and presses keys through
 * StartTests.Run, whose frame counts give pickup locks, animations and drops time to finish. Map
 * state is static, so Dispose goes back to the title after every test before quitting the scene.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Items in a run: pickups, backpack, throwables, chest, shop, altar and elder (see StartTests, BattleTests).
/// </summary>
public class ItemTests : IDisposable
{
    /// <summary>
    /// Ends the run through the pause menu's Back to title, which resets the map's static state.
    /// </summary>
    public void Dispose()
    {
        // Escape opens the pause menu, and the first two frames let it appear before its button is
        // clicked by hierarchy path; the last wait lets the return to title run before the scene
        // is quit.
        StartTests.Run("key Escape", "frames 2", "click UIRoot/BattlePanel(Clone)/MenuPanel(Clone)/BackToTitle", "frames 2");
        Scene.Quit();
    }

    static CharaCtl StartRun()
    {
        var chara = BattleTests.StartRun(false);
        // A fixed start point puts every item Place drops, and every enemy spawned relative to the
        // player, at a known spot.
        chara.transform.position = new Vector3(4, 0, -2);
        return chara;
    }

    /// <summary>
    /// Places an item on the player's spot and waits out its pickup lock.
    /// </summary>
    static ItemCtl Place(CharaCtl chara, string name, string valueTag = "")
    {
        // The item is created on the player's own position, so one key press reaches it; valueTag
        // carries extra data, such as the good a selling platform offers.
        var item = ItemCtl.Create(chara.transform.position, name, 1, valueTag);
        StartTests.Run("frames 65");
        return item;
    }

    [Fact]
    public void PickingUpEquipsWeaponsCoinsAddGoldAndFoodHeals()
    {
        var chara = StartRun();
        // Attack is read before the pickup, so the check covers only the change the Dagger brings:
        // atk - 16 + 15 is a net drop of 1 from the start value.
        float atk = chara.info.atk;
        Place(chara, "Dagger");
        StartTests.Run("key K", "frames 40");
        Assert.Equal(new[] { "Sword", "Dagger" }, chara.weponList.ConvertAll(e => e.equipName));
        Assert.Equal(atk - 16 + 15, chara.info.atk);
        Place(chara, "Coin");
        // Coins need no key press: the frames alone let the pickup add the gold and show the coin
        // count in the UI.
        StartTests.Run("frames 10");
        Assert.Equal(1, chara.info.gold);
        Assert.Contains("Coin \"1\"", Commands.Show());

        chara.info.hp = 50;
        Place(chara, "Fruit");
        StartTests.Run("key J", "frames 80");
        Assert.True(chara.info.hp > 50, "hp " + chara.info.hp);
        float def = chara.info.def;
        Place(chara, "WoodShield");
        StartTests.Run("key J", "frames 40");
        Assert.Equal(new[] { "SoldierArmor", "WoodShield" }, chara.equipList.ConvertAll(e => e.equipName));
        // The shield must land in both the equipment and ornament lists, and the backpack must
        // hold two equipment entries; defense, read before the pickup, must not change.
        Assert.Equal(chara.equipList, chara.ornamentList);
        Assert.Equal(2, chara.backpackCtl.equipList.Count);
        Assert.Equal(def, chara.info.def);
    }

    [Fact]
    public void OpeningTheChestThrowsOutItsWeaponsAndItemsDrawnToItsWeight()
    {
        var chara = StartRun();
        var chest = ItemCtl.itemList.Find(i => i.itemBase.name == "LowTreasureChest");
        chara.transform.position = chest.transform.position;
        // 45 frames wait out the chest's pickup lock; the long wait lets every thrown item land.
        StartTests.Run("frames 45", "key J", "frames 400");
        // Unity's overloaded == reports a destroyed object as null while its managed fields such
        // as valueTag stay readable, which the next line relies on.
        Assert.True(chest == null);
        var drawn = chest.valueTag.Split(' ');
        float weight = 0;
        // valueTag lists the drawn pool names separated by spaces, and their pool weights must add
        // to exactly 100: names weighted 60 and 40 pass, names weighted 60 and 50 fail.
        foreach (var name in drawn) weight += MapPanelCtl.itemsConsumptionPropsPool.list.Find(i => i.obj == name).weight;
        Assert.Equal(100, weight);
        var names = ItemCtl.itemList.FindAll(i => i != null).ConvertAll(i => i.itemName);
        // Coins are skipped because a coin is picked up without a key press and may already be
        // gone from the item list.
        foreach (var name in drawn) if (name != "Coin") Assert.Contains(name, names);
        Assert.Contains("Dagger", names);
        Assert.Contains("Glaive", names);
    }

    [Fact]
    public void BackpackOpensMovesThroughItemsAndEquipmentUsesAPotionAndCloses()
    {
        var chara = StartRun();
        Place(chara, "HealingPotion");
        StartTests.Run("key J", "frames 40");
        chara.AddItem("ThrowingDagger");
        var pack = chara.backpackCtl;
        StartTests.Run("key I", "frames 2");
        Assert.True(pack.openState);
        Assert.Contains("Name \"Items\"", Commands.Show());
        StartTests.Run("key D", "frames 2");
        // The assertions require itemList[0] to follow the D, A and W presses, and W to switch the
        // panel to Equipments.
        Assert.Equal("ThrowingDagger", pack.itemList[0].itemInfo.name);
        StartTests.Run("key A", "key W", "frames 2");
        Assert.Equal("HealingPotion", pack.itemList[0].itemInfo.name);
        Assert.Contains("Name \"Equipments\"", Commands.Show());
        Assert.Equal(2, pack.equipList.Count);
        chara.info.hp = 100;
        StartTests.Run("key W", "key U", "frames 40", "key I", "frames 2");
        Assert.True(chara.info.hp > 100, "hp " + chara.info.hp);
        Assert.Equal(new[] { "ThrowingDagger" }, pack.itemList.ConvertAll(i => i.itemInfo.name));
        Assert.False(pack.openState);
    }

    [Fact]
    public void AThrownDaggerHitsWithDamageNumbersAndTheDeadDropCoins()
    {
        var chara = StartRun();
        chara.AddItem("ThrowingDagger");
        // faceRate gives the side the player faces, so the Golem stands 2 units in front of it
        // whichever way it looks.
        var enemy = BattlePanelCtl.lastBattlePanel.team2.CreateChara(chara.transform.position + new Vector3(2 * chara.faceRate, 0, 0), "Golem");
        StartTests.Run("frames 30");
        float hp = enemy.info.hp;
        StartTests.Run("key U", "frames 20");
        Assert.Equal(hp - 2.5f * chara.info.atk, enemy.info.hp);
        Assert.Equal(1, chara.info.atkRate);
        var num = GameManager.objRoot.Find("SpriteNum");
        // SpriteNum builds the number from one child per character, each named after its
        // character. With atk 10 the damage 25 shows as children -, 2 and 5, so this check covers
        // damage with two digits.
        Assert.Equal("-" + (2.5f * chara.info.atk), num.GetChild(0).name + num.GetChild(1).name + num.GetChild(2).name);

        enemy.info.hp = 0;
        StartTests.Run("frames 150");
        Assert.True(enemy == null);
        Assert.InRange(chara.info.gold, 4, 8);
    }

    [Fact]
    public void TheShopTellsOfTooLittleGoldAndSellsForThePrice()
    {
        var chara = StartRun();
        chara.info.gold = 30;
        var platform = Place(chara, "SellingPlatform", "HealingPotion");
        StartTests.Run("key J", "frames 40");
        Assert.Contains("Text \"Not enough gold\"", Commands.Show());
        Assert.Equal(30, chara.info.gold);
        Assert.Empty(chara.backpackCtl.itemList);

        chara.info.gold = 50;
        StartTests.Run("key J", "frames 40");
        // 50 gold leaving 10 puts the potion's price at 40, which is why 30 was refused; the third
        // press must charge nothing more.
        Assert.Equal(10, chara.info.gold);
        Assert.Equal("HealingPotion", chara.backpackCtl.itemList[0].itemInfo.name);
        StartTests.Run("key J", "frames 40");
        Assert.Equal(10, chara.info.gold);
    }

    /// <summary>
    /// Walks into the portal and opens the event row's node as a room of the given type.
    /// </summary>
    static ItemCtl OpenRoom(CharaCtl chara, MapNodeCtl.Type type, string itemName)
    {
        BattleTests.ToPortal(chara);
        // S selects the event row, and replacing its node info makes J open a room of the
        // requested type; 200 frames let the room load.
        StartTests.Run("key S", "frames 2");
        MapPanelCtl.preGroup.list[MapPanelCtl.preGroup.preIndex].info = new MapNodeCtl.Info("", type);
        StartTests.Run("key J", "frames 200");
        var item = ItemCtl.itemList.Find(i => i != null && i.itemName == itemName);
        chara.transform.position = item.transform.position;
        return item;
    }

    [Fact]
    public void AChallengePickedUpStartsOnce()
    {
        var chara = StartRun();
        OpenRoom(chara, MapNodeCtl.Type.Altar, "Altar");
        MapNodeCtl.lastMapNode = MapNodeCtl.preMapNode; // as in a later room: the challenge calls its monsters there
        Place(chara, "TimeLimitChallenge").PickUpByChara(chara, -1);
        StartTests.Run("frames 2");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TaskLabelCtl>());
    }

    [Fact]
    public void EachAltarSacrificeCostsHealthAndMayGiveTheChestOfItsCount()
    {
        var chara = StartRun();
        var altar = OpenRoom(chara, MapNodeCtl.Type.Altar, "Altar");
        float full = chara.info.hp;
        chara.info.hp = 80;
        // 70 frames wait out the altar's pickup lock. Each sacrifice costs 80, yet at exactly 80
        // hp it is refused, so health must exceed the cost.
        StartTests.Run("frames 70", "key J", "frames 120");
        Assert.Contains("Text \"Not enough blood\"", Commands.Show());
        Assert.Equal(80, chara.info.hp);
        chara.info.hp = full;
        string[] chests = { "LowTreasureChest:80", "LowTreasureChest:120", "SeniorTreasureChest:200" };
        // Sacrifices repeat until the altar is destroyed, and the chest appears only in the pass
        // that destroys it, with chests indexed by that pass. If the first sacrifice ends the
        // altar, count is 0 and a LowTreasureChest of weight 80 must appear; if the third does, a
        // SeniorTreasureChest of weight 200.
        for (int count = 0; altar != null; count++)
        {
            float hp = chara.info.hp;
            StartTests.Run("frames 70", "key J", "frames 120");
            Assert.Equal(hp - 80, chara.info.hp);
            var chest = ItemCtl.itemList.Find(i => i != null && i.itemType == ItemCtl.ItemType.TreasureChest);
            Assert.Equal(altar == null, chest != null);
            if (chest != null) Assert.Equal(chests[count], chest.itemName + ":" + chest.itemBase.info.floatDic["Weight"]);
        }
    }

    [Fact]
    public void TheEldersTaskCountsDissimilatedKillsAndGivesAttack()
    {
        var chara = StartRun();
        var elder = OpenRoom(chara, MapNodeCtl.Type.NPC, "Elder");
        float atk = chara.info.atk;
        StartTests.Run("frames 70", "key J", "frames 60");
        // A second talk finds the task taken.
        elder.PickUpByChara(chara, -1);
        StartTests.Run("frames 2");
        Assert.Contains("我会好好完成该做的事情的！", Commands.Show());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TaskLabelCtl>());
        var team2 = BattlePanelCtl.lastBattlePanel.team2;
        // The first Slime has no shield and its kill does not count, so after kill i the label
        // reads i/10: 0/10 after the first and 9/10 after the tenth. The eleventh kill completes
        // the task, removes the label and adds 5 attack.
        for (int i = 0; i < 11; i++)
        {
            // apart, so the heal that a shield leaves a second after its bearer's death reaches no later one
            var enemy = team2.CreateChara(new Vector3(3 * (i % 6) - 8, 0, i < 6 ? 3 : -3), "Slime");
            if (i > 0) BuffCtl.Create(enemy, "StrongShield", 1, 100);
            StartTests.Run("frames 2");
            enemy.info.hp = 0;
            StartTests.Run("frames 5");
            if (i < 10) Assert.Contains("Des \"" + i + "/10\"", Commands.Show());
        }
        Assert.DoesNotContain("TaskLabel", Commands.Show());
        Assert.Equal(atk + 5, chara.info.atk);
    }

    [Fact]
    public void WornPiecesFreezeTheHitEnemyCountOnlyConversionsAndComeOffClean()
    {
        var chara = StartRun();
        var enemy = BattlePanelCtl.lastBattlePanel.team2.CreateChara(chara.transform.position + Vector3.right * 3, "Slime", true);
        var nearest = BattlePanelCtl.lastBattlePanel.team2.CreateChara(chara.transform.position - Vector3.right, "Slime", true);
        StartTests.Run("frames 40");
        // The ice pendant freezes through the enemy it hits, not the nearest one its wearer's AI aims at.
        chara.DressUpEquip("IcePendant", 0);
        BuffCtl.Create(enemy, "Frozen", 1, 10);
        BuffTests.Hit(chara, enemy);
        Assert.True(enemy.GetBuff("Frozen").isMaxLevel);
        Assert.False(nearest.HasBuff("Frozen"));
        // A skeleton's hit that is no shield attack leaves the skeleton shield's one conversion free.
        var shield = chara.DressUpEquip("SkeletonShield", 0).itemBase.constructorObj;
        enemy.charaTag = "Skeleton Soldier";
        BuffTests.Hit(enemy, chara);
        // count is private, so it is read by reflection; 0 means the one conversion is still
        // unused.
        Assert.Equal(0, shield.GetType().GetField("count", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shield));
        // Taking off the ice band takes back its 150 max health.
        float maxHp = chara.info.maxHp;
        var band = chara.DressUpEquip("IceBand", 0);
        Assert.Equal(maxHp + 150, chara.info.maxHp);
        band.Remove(chara);
        Assert.Equal(maxHp, chara.info.maxHp);
    }
}
