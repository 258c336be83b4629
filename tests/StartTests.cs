/*
 * Tests that drive the program's start-up scene through text commands and then check the resulting
 * UI, key bindings, time scale and saved settings. Each scene test copies the data folder into a
 * fresh temporary directory with NewData, then calls Boot, which resets engine and key state with
 * Fresh, builds the scene over that copy and runs some frames. Run passes each line to
 * Commands.Run, which sends key presses, clicks, typing and frame steps. Dispose quits the scene
 * after every test, so each test starts over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using S.Serialize;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The program's jobs, each on the scene that start/ builds over a fresh copy of its data folder.
/// </summary>
public class StartTests : IDisposable
{
    /// <summary>
    /// Path of the title panel's clone under the UI root, used as the prefix for every button and
    /// panel path below.
    /// </summary>
    const string title = "UIRoot/TitlePanel(Clone)";

    /// <summary>
    /// A copy of the data folder that the build puts beside the program (and beside the tests).
    /// </summary>
    internal static string NewData()
    {
        // The Guid "N" format gives 32 hex digits without hyphens, so every call gets its own
        // directory and tests never share data.
        string src = AppContext.BaseDirectory, dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        foreach (var f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
        {
            string rel = Path.GetRelativePath(src, f);
            // Because && binds tighter than ||, a file is skipped if it is not version.res and not
            // under Res, Save or Dll, or if it ends in ".save". For example, "Save/x.save" is
            // skipped, while "Res/a.png" is copied.
            if (rel != "version.res" && !rel.StartsWith("Res") && !rel.StartsWith("Save") && !rel.StartsWith("Dll") || rel.EndsWith(".save")) continue;
            // Creates the subfolders first, since File.Copy does not create missing directories.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, rel)));
            File.Copy(f, Path.Combine(dir, rel));
        }
        return dir;
    }

    /// <summary>
    /// Starts as a new process would: the key names are registered anew, game time runs at 1.
    /// </summary>
    static void Fresh()
    {
        EngineLoop.Reset();
        // Clears the key-name table so the next start registers the key names again instead of
        // finding them already there.
        KeySetting.nameEnumDic.Clear();
        Game.worldTimeScale = 1;
    }

    /// <summary>
    /// The default of 120 frames is enough for the tests here to get past loading to the title.
    /// StartLoadsResourcesAndShowsTheTitle passes 1 so it can see the loading panel first.
    /// </summary>
    internal static void Boot(string dir, int frames = 120)
    {
        Fresh();
        Scene.Build(dir);
        Run("frames " + frames);
    }

    internal static void Run(params string[] lines)
    {
        foreach (var line in lines) Commands.Run(line);
    }

    static string Label(string path) => Commands.Find(path).GetComponent<Text>().text;

    /// <summary>
    /// xUnit calls Dispose after each test, so every test quits its scene before the next one
    /// builds.
    /// </summary>
    public void Dispose() => Scene.Quit();

    [Fact]
    public void StartLoadsResourcesAndShowsTheTitle()
    {
        // After a single frame the resource loading panel is still on screen.
        Boot(NewData(), 1);
        Assert.Contains("ResourcesLoadPanel(Clone)", Commands.Show());
        Run("frames 120");
        string shown = Commands.Show();
        Assert.DoesNotContain("ResourcesLoadPanel", shown);
        foreach (var label in new[] { "Start game", "Key configuration", "Login", "Select mode", "Quit" })
            Assert.Contains("\"" + label + "\"", shown);
        // The type must resolve by the names S.Item and S.Item.Task once loading is done.
        Assert.NotNull(SerializeHelp.GetAssemblyType("S.Item", "S.Item.Task"));
        Assert.Equal((int)KeyCode.W, KeyConfigPanelCtl.Player1keyList[0].keyCode);
    }

    [Fact]
    public void TitleKeysMoveAndChooseAndClicksChoose()
    {
        Boot(NewData());
        // Going by the button order checked above, S twice moves down to the third button and W
        // moves back to the second, "Key configuration". J then chooses it.
        Run("key S", "key S", "key W", "key J", "frames 10");
        Assert.Contains("KeyConfigPanel(Clone)", Commands.Show());
        Run("click " + title + "/KeyConfigPanel(Clone)/Cancel", "frames 2", "click " + title + "/Buttons/LoginBtn", "frames 2");
        string shown = Commands.Show();
        Assert.DoesNotContain("KeyConfigPanel", shown);
        Assert.Contains("LoginPanel(Clone)", shown);
    }

    [Fact]
    public void KeyConfigurationBindsSavesDefaultsAndRestores()
    {
        string dir = NewData(), panel = title + "/KeyConfigPanel(Clone)", row = panel + "/Keys/KeyBtnCfg(Clone)[0]";
        Boot(dir);
        Run("click " + title + "/Buttons/KeyConfigBtn", "frames 2");
        Assert.Equal("Up", Label(row + "/name"));
        Assert.Equal("W", Label(row + "/code"));
        // Clicking a row puts it into listening mode, and the next key pressed becomes that row's
        // binding.
        Run("click " + row, "frames 1", "key UpArrow", "frames 2");
        Assert.Equal("UpArrow", Label(row + "/code"));
        Run("click " + panel + "/Ok", "frames 2");
        // Ok applies the new binding to player one's controller right away.
        Assert.Equal("UpArrow", GameManager.player1Ctl.GetKeyName(KeyEnum.Up));

        // Default shows the defaults; Cancel leaves the settings as they were.
        Run("click " + title + "/Buttons/KeyConfigBtn", "frames 2", "click " + panel + "/Default", "frames 1");
        Assert.Equal("W", Label(row + "/code"));
        Run("click " + panel + "/Cancel", "frames 2");
        // Cancel throws away the defaults that were only shown, so the saved UpArrow binding stays
        // in place.
        Assert.Equal((int)KeyCode.UpArrow, KeyConfigPanelCtl.Player1keyList[0].keyCode);

        // The new Up key moves the title's selection: from the first button up to Quit.
        Run("key UpArrow", "key J", "frames 10");
        // J is the choose key, so choosing Quit sets the loop's quit flag.
        Assert.True(EngineLoop.QuitRequested);

        // Boots again over the same data folder after Fresh; the first key must still read
        // UpArrow.
        Boot(dir);
        Assert.Equal((int)KeyCode.UpArrow, KeyConfigPanelCtl.Player1keyList[0].keyCode);
    }

    [Fact]
    public void RegisterReturnsNameAndPasswordToLogin()
    {
        Boot(NewData());
        string login = title + "/LoginPanel(Clone)", reg = login + "/RegisteredPanel(Clone)";
        Run("click " + title + "/Buttons/LoginBtn", "frames 2", "click " + login + "/Register", "frames 2");
        // Everything after the path is the typed text, spaces included, so the password field gets
        // "pass word".
        Run("type " + reg + "/Name ann", "type " + reg + "/Password pass word", "type " + reg + "/Email ann@example.com", "click " + reg + "/Ok", "frames 2");
        Assert.DoesNotContain("RegisteredPanel", Commands.Show());
        Assert.Equal("ann", Commands.Find(login + "/Name").GetComponent<InputField>().text);
        Assert.Equal("pass word", Commands.Find(login + "/Password").GetComponent<InputField>().text);
    }

    [Fact]
    public void SelectModeButtonsLogTheirModes()
    {
        Boot(NewData());
        var logs = new List<string>();
        // The handler is kept in a variable so the same delegate can be removed once the clicks
        // are done.
        Application.LogCallback log = (message, stack, type) => logs.Add(message);
        Application.logMessageReceived += log;
        string panel = title + "/SelectModePanel(Clone)";
        Run("click " + title + "/Buttons/SelectModeBtn", "frames 2", "click " + panel + "/Button0", "click " + panel + "/Button1");
        Application.logMessageReceived -= log;
        // Only messages ending in that suffix are kept, and they must arrive in click order:
        // Button0, then Button1.
        Assert.Equal(new[] { "匹配模式", "关卡模式" }, logs.FindAll(l => l.EndsWith("模式")));
    }

    [Fact]
    public void LoadingPassesOverFilesWithoutALoader()
    {
        string dir = NewData();
        File.AppendAllText(Path.Combine(dir, "version.res"), "Res/LocalResources/Prefab/UI/Title.spt\n");
        Boot(dir);
        Assert.Contains("TitlePanel(Clone)", Commands.Show());
    }

    [Fact]
    public void GroupsKeysAndTimeScaleOnTheTitle()
    {
        Boot(NewData());
        // The selected last button removed, Chose presses the new last one.
        var group = new ButtonGroupCtl();
        int hit = -1;
        // Copying i into n gives each callback its own value. Capturing i directly would make
        // every callback see 3 after the loop.
        for (int i = 0; i < 3; i++) { int n = i; ButtonCtl.Create(e => hit = n, group); }
        group.index = 2;
        // With three buttons and index 2 selected, removing button 2 leaves index 1 as the last
        // button, so Chose must press it and hit becomes 1.
        group.Remove(2);
        group.Chose();
        Run("frames 10");
        Assert.Equal(1, hit);

        // KeyUp is true in the frame of the release only, and not for a locked key.
        var p = GameManager.player1Ctl;
        // Held for 40 frames with no release, KeyUp stays false.
        Run("hold I", "frames 40");
        Assert.False(p.KeyUp(KeyEnum.Backpack));
        Run("release I", "frames 1");
        Assert.True(p.KeyUp(KeyEnum.Backpack));
        Run("frames 1");
        Assert.False(p.KeyUp(KeyEnum.Backpack));
        p.AddLockKey(KeyEnum.Backpack);
        Run("key I", "frames 1");
        Assert.False(p.KeyUp(KeyEnum.Backpack));
        p.UnLockKey(KeyEnum.Backpack);

        // Time recovers to 1 after a slow-motion lock, and the next lock holds again.
        GameManager.instance.SetWorldTimeScale(0.1f, null, 2);
        Run("frames 300");
        Assert.Equal(1, Game.worldTimeScale);
        GameManager.instance.SetWorldTimeScale(1, null, 2);
        Run("frames 10");
        Assert.Equal(0, Game.worldTimeScale);
    }

    [Fact]
    public void SceneObjectsFollowTheirTargetsInPlace()
    {
        Boot(NewData());
        // A bound bar hides while its target is inactive and shows again when it returns.
        var target = new GameObject("Target");
        var bar = ValueBarCtl.Create("HpBar");
        bar.bindCtl.bindTransform = target.transform;
        target.SetActive(false);
        Run("frames 2");
        Assert.False(bar.GetComponent<Image>().enabled);
        target.SetActive(true);
        Run("frames 2");
        Assert.True(bar.gameObject.activeSelf && bar.GetComponent<Image>().enabled);

        // A sprite mesh stays where it was put; a layer keeps its x offset; the indicator keeps one mesh.
        var sprite = new GameObject("Sprite").AddComponent<SpriteMeshCtl>();
        var layer = new GameObject("Layer").AddComponent<ProspectCtl>();
        layer.transform.SetParent(target.transform);
        // The layer is a child of the target placed at x = 2, and its x must stay 2 even with a
        // rate of 0.5 and an original x of 1.
        target.transform.position = new Vector3(2, 0, 0);
        layer.rate = 0.5f;
        layer.orgPosition = new Vector3(1, 0, 0);
        var filter = new GameObject("Range").AddComponent<MeshFilter>();
        filter.gameObject.AddComponent<RangeIndicator>();
        Run("frames 5");
        // Kept so that a later frame can prove the indicator reuses the same mesh object instead
        // of building a new one.
        var mesh = filter.sharedMesh;
        Run("frames 5");
        Assert.Equal(Vector3.zero, sprite.transform.position);
        Assert.Equal(2, layer.transform.position.x);
        Assert.Same(mesh, filter.sharedMesh);

        // A control bound to another object's collider sees a pointer over that collider.
        var cam = GameManager.mainCamera;
        var box = new GameObject("Box").AddComponent<BoxCollider>();
        // Puts the box at screen point (0, 0), 10 units in front of the main camera.
        box.transform.position = cam.ScreenToWorldPoint(new Vector3(0, 0, 10));
        var ctl = new GameObject("Ctl").AddComponent<BaseCtl>();
        ctl.Bind(cam, box);
        Assert.True(ctl.ColliderOverlapPosition);
    }

    [Fact]
    public void DictionaryListStartsEachForeachAtTheFirstEntry()
    {
        var d = new DictionaryList<string, int>();
        d.Add("a", 1);
        d.Add("b", 2);
        d.Add("c", 3);
        // Breaks out of the loop partway through, at value 2. The new enumeration below must still
        // start at "a".
        foreach (var v in d) if (v == 2) break;
        Assert.Equal(new[] { 1, 2, 3 }, new List<int>(d).ToArray());
    }

    [Fact]
    public void ShopPoolHoldsEachItemOnceAndNoCoin()
    {
        MapPanelCtl.itemsPool = new ObjectPool<string>();
        MapPanelCtl.itemsNoGoldPool = new ObjectPool<string>();
        // Called twice: the no-gold pool must not hold duplicates, and its count must equal the
        // full pool's count less one, for Coin.
        MapPanelCtl.DistributionPool();
        MapPanelCtl.DistributionPool();
        var names = MapPanelCtl.itemsNoGoldPool.list.ConvertAll(i => i.obj);
        Assert.Equal(MapPanelCtl.itemsPool.list.Count - 1, names.Count);
        Assert.DoesNotContain("Coin", names);
        Assert.Contains("Barbecue", names);
    }

    /// <summary>
    /// Standard input that stays open after the script, so only the game's quit ends the program.
    /// </summary>
    sealed class OpenInput : StringReader
    {
        public OpenInput(params string[] lines) : base(string.Join("\n", lines)) { }
        public override string ReadLine()
        {
            var line = base.ReadLine();
            // When the script runs out, the reader blocks forever instead of returning null, so
            // input never reports its end.
            if (line == null) Thread.Sleep(Timeout.Infinite);
            return line;
        }
    }

    [Fact]
    public void QuitEndsTheProgramWithTheSettingsSaved()
    {
        string dir = NewData(), panel = title + "/KeyConfigPanel(Clone)";
        // Only resets state here; Main itself builds the scene from the directory passed in.
        Fresh();
        Console.SetIn(new OpenInput("frames 100", "click " + title + "/Buttons/KeyConfigBtn", "frames 1",
            "click " + panel + "/Keys/KeyBtnCfg(Clone)[6]", "frames 1", "key Z", "frames 1", "click " + panel + "/Ok", "frames 1",
            "click " + title + "/Buttons/QuitGameBtn", "frames 1"));
        // Main must return within 60 seconds, which happens only if the scripted Quit click ends
        // the program.
        Assert.True(Task.Run(() => Program.Main(new[] { dir })).Wait(60000));
        var saved = (List<KeyConfigPanelCtl.KeyInfo>)new PrefsSaveManager("Game").Get("Player1_KeyConfig");
        // Row 6 is AttackA; after Ok and Quit, its Z binding must be in the saved
        // "Player1_KeyConfig" list.
        Assert.Equal(new KeyConfigPanelCtl.KeyInfo("AttackA", KeyCode.Z), saved[6]);
    }
}
