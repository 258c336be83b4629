using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Buffs of S.Skill, jars and puddles, in a run started from the title (see StartTests).
/// </summary>
public class BuffTests : IDisposable
{
    public void Dispose() => Scene.Quit();

    static CharaCtl StartRun() => BattleTests.StartRun(false);

    static void Frames(int n) => StartTests.Run("frames " + n);

    /// <summary>
    /// A hit box of by's attack on on's body, as the throwables make them.
    /// </summary>
    internal static void Hit(CharaCtl by, CharaCtl on)
    {
        ColliderCtl.Create(on.shapeCollider.bounds.center, 0.2f, by.GetAtkBoxEventInfo(new CharaCtl.AtkBoxEventParamsInfo("FireBreak")));
        Frames(2);
    }

    [Fact]
    public void BuffsShowTheirEffectStackActOnHooksAndEnd()
    {
        var chara = StartRun();
        var enemy = BattlePanelCtl.lastBattlePanel.team2.CreateChara(chara.transform.position + Vector3.right * 3, "Slime", true);
        chara.info.critRate = enemy.info.critRate = 0;
        Frames(2);

        // Burning shows its flames, burns 5 a level each second, stacks onto itself and ends with its lifetime.
        float hp = chara.info.hp;
        var burn = BuffCtl.Create(chara, "Burning", 1, 2);
        Frames(30);
        Assert.NotNull(burn.transform.Find("BurnEffect(Clone)"));
        Assert.Equal(hp - 5, chara.info.hp);
        Assert.Same(burn, BuffCtl.Create(chara, "Burning", 1, 2));
        Assert.Equal(2, burn.level);
        Frames(60);
        Assert.Equal(hp - 15, chara.info.hp);
        Frames(60);
        Assert.True(burn == null);
        Assert.Equal(hp - 15, chara.info.hp);
        Assert.False(chara.HasBuff("Burning"));

        // Shield takes the whole hit and breaks; Bleedy bleeds a fifth of the hit a level 0.2 s later.
        hp = chara.info.hp;
        var shield = BuffCtl.Create(chara, "Shield", 1, 100);
        Hit(enemy, chara);
        Assert.Equal(hp, chara.info.hp);
        Frames(2);
        Assert.True(shield == null);
        // One that runs out unbroken takes its light with it.
        shield = BuffCtl.Create(chara, "Shield", 1, 1);
        Assert.NotNull(chara.transform.Find("DivineShield(Clone)"));
        Frames(70);
        Assert.True(shield == null);
        Assert.Null(chara.transform.Find("DivineShield(Clone)"));
        BuffCtl.Create(enemy, "Bleedy", 1, 5);
        hp = enemy.info.hp;
        Hit(chara, enemy);
        float damage = hp - enemy.info.hp;
        Assert.True(damage > 0);
        Frames(15);
        Assert.Equal(hp - damage * 1.2f, enemy.info.hp, 3);

        // Frozen at the top level freezes and locks its level; its end thaws.
        var frozen = BuffCtl.Create(enemy, "Frozen", 5, 10);
        Frames(2);
        Assert.NotNull(frozen.transform.Find("FrozenEffect(Clone)"));
        Assert.True(enemy.inControlState && frozen.lockLevel);
        Assert.Equal(0, enemy.aniPlayer.speed);
        Frames(190);
        Assert.True(frozen == null);
        Assert.False(enemy.inControlState);
        Assert.Equal(1, enemy.aniPlayer.speed);
    }

    [Fact]
    public void HitJarsRollTheirOutcomeFromTheSeed()
    {
        StartRun();
        var team2 = BattlePanelCtl.lastBattlePanel.team2;
        var seeds = typeof(S.Net.SocketHelp).GetField("random", BindingFlags.NonPublic | BindingFlags.Static);
        foreach (DestructibleCtl.Type type in Enum.GetValues(typeof(DestructibleCtl.Type)))
        {
            var jar = SceneObjCtl.Create("Crock", new Vector3(-6, 0, 2));
            Frames(1);
            // The seed the jar will be sent, and the outcome its pool rolls from it.
            int k = 0, seed;
            do { seed = new System.Random(++k).Next(int.MinValue, int.MaxValue); GameHelp.ran = new System.Random(seed); }
            while (DestructibleCtl.typePool.GetRandom(false, true).obj != type);
            seeds.SetValue(null, new System.Random(k));
            var items = new List<ItemCtl>(UnityEngine.Object.FindObjectsOfType<ItemCtl>());
            int charas = team2.charaList.Count;
            ColliderCtl.Create(jar.destructibleCtl.transform.position, 0.2f, new EventInfo(e => { }));
            Frames(2);
            Assert.True(jar == null);
            var item = Array.Find(UnityEngine.Object.FindObjectsOfType<ItemCtl>(), i => !items.Contains(i))?.itemBase.name;
            Assert.Contains(item, type == DestructibleCtl.Type.Coin ? new[] { "Coin" } : type == DestructibleCtl.Type.Food ? new[] { "Fruit", "Barbecue" } : new string[] { null });
            Assert.Equal(charas + (type == DestructibleCtl.Type.Monster ? 1 : 0), team2.charaList.Count);
        }
    }

    [Fact]
    public void MagmaPuddleBurnsWhoStandsInItAboutOnceASecond()
    {
        var chara = StartRun();
        var enemy = BattlePanelCtl.lastBattlePanel.team2.CreateChara(new Vector3(5, 0, 0), "Slime", true);
        BuffCtl.Create(enemy, "Inflammation", 1, float.MaxValue);
        FluidTriggerCtl puddle = null;
        for (int i = 0; i < 300 && puddle == null; i++) { Frames(1); puddle = UnityEngine.Object.FindObjectOfType<FluidTriggerCtl>(); }
        Assert.NotNull(puddle);
        chara.transform.position = GameHelp.SetY(puddle.transform.position, 0);
        // Each second it sets the Burning on again, a level higher: 5, 10, then 15 health.
        var hps = new List<float> { chara.info.hp };
        for (int i = 0; i < 150; i++) { Frames(1); if (hps[^1] != chara.info.hp) hps.Add(chara.info.hp); }
        Assert.Equal(new[] { 0f, 5, 15, 30 }, hps.ConvertAll(hp => hps[0] - hp));
    }

    [Fact]
    public void RestackScalesOnlyTheNewLifetimeByControlRateCapsAndLocksTheLevel()
    {
        var chara = StartRun();
        chara.info.ctlRate = 0.5f;
        var burn = BuffCtl.Create(chara, "Burning", 1, 4);
        Assert.Equal(2, burn.lifeTime);
        BuffCtl.Create(chara, "Burning", 1, 4);
        Assert.Equal(2, burn.lifeTime);
        BuffCtl.Create(chara, "Burning", 9, 2);
        Assert.Equal(5, burn.level);
        // A gain is not shortened by the control rate.
        var shield = BuffCtl.Create(chara, "Shield", 1, 4);
        BuffCtl.Create(chara, "Shield", 1, 4);
        Assert.Equal(4, shield.lifeTime);
        // Frozen at the top locks its level and keeps its time.
        var frozen = BuffCtl.Create(chara, "Frozen", 5, 10);
        float life = frozen.lifeTime;
        Assert.Same(frozen, BuffCtl.Create(chara, "Frozen", 2, 10));
        Assert.Equal(life, frozen.lifeTime);
    }

    [Fact]
    public void PuddleBelongsToTheRoomItIsMadeInAndHitsEachCharacterOnceAnInterval()
    {
        var chara = StartRun();
        MapNodeCtl.preMapNode = Game.Instantiate<MapNodeCtl>(Game.UIObj("MapNode"));
        var hits = new List<CharaCtl>();
        var puddle = FluidTriggerCtl.Create("Magma", new Vector3(-11, 0.1f, 8.5f), 1, new EventInfo(e => hits.Add(e.GetInvokeParams<CharaCtl>(3))));
        Assert.Contains(puddle.gameObject, MapNodeCtl.preMapNode.allObjList);
        chara.transform.position = new Vector3(-11, 0, 8.5f);
        Frames(150);
        Assert.Equal(new[] { chara, chara, chara }, hits);
    }
}
