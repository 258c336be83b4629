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
    const string title = "UIRoot/TitlePanel(Clone)";

    /// <summary>
    /// A copy of the data folder that the build puts beside the program (and beside the tests).
    /// </summary>
    internal static string NewData()
    {
        string src = AppContext.BaseDirectory, dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        foreach (var f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
        {
            string rel = Path.GetRelativePath(src, f);
            if (rel != "version.res" && !rel.StartsWith("Res") && !rel.StartsWith("Save") && !rel.StartsWith("Dll") || rel.EndsWith(".save")) continue;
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
        KeySetting.nameEnumDic.Clear();
        Game.worldTimeScale = 1;
    }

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

    public void Dispose() => Scene.Quit();

    [Fact]
    public void StartLoadsResourcesAndShowsTheTitle()
    {
        Boot(NewData(), 1);
        Assert.Contains("ResourcesLoadPanel(Clone)", Commands.Show());
        Run("frames 120");
        string shown = Commands.Show();
        Assert.DoesNotContain("ResourcesLoadPanel", shown);
        foreach (var label in new[] { "Start game", "Key configuration", "Login", "Select mode", "Quit" })
            Assert.Contains("\"" + label + "\"", shown);
        Assert.NotNull(SerializeHelp.GetAssemblyType("S.Item", "S.Item.Task"));
        Assert.Equal((int)KeyCode.W, KeyConfigPanelCtl.Player1keyList[0].keyCode);
    }

    [Fact]
    public void TitleKeysMoveAndChooseAndClicksChoose()
    {
        Boot(NewData());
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
        Run("click " + row, "frames 1", "key UpArrow", "frames 2");
        Assert.Equal("UpArrow", Label(row + "/code"));
        Run("click " + panel + "/Ok", "frames 2");
        Assert.Equal("UpArrow", GameManager.player1Ctl.GetKeyName(KeyEnum.Up));

        // Default shows the defaults; Cancel leaves the settings as they were.
        Run("click " + title + "/Buttons/KeyConfigBtn", "frames 2", "click " + panel + "/Default", "frames 1");
        Assert.Equal("W", Label(row + "/code"));
        Run("click " + panel + "/Cancel", "frames 2");
        Assert.Equal((int)KeyCode.UpArrow, KeyConfigPanelCtl.Player1keyList[0].keyCode);

        // The new Up key moves the title's selection: from the first button up to Quit.
        Run("key UpArrow", "key J", "frames 10");
        Assert.True(EngineLoop.QuitRequested);

        Boot(dir);
        Assert.Equal((int)KeyCode.UpArrow, KeyConfigPanelCtl.Player1keyList[0].keyCode);
    }

    [Fact]
    public void RegisterReturnsNameAndPasswordToLogin()
    {
        Boot(NewData());
        string login = title + "/LoginPanel(Clone)", reg = login + "/RegisteredPanel(Clone)";
        Run("click " + title + "/Buttons/LoginBtn", "frames 2", "click " + login + "/Register", "frames 2");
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
        Application.LogCallback log = (message, stack, type) => logs.Add(message);
        Application.logMessageReceived += log;
        string panel = title + "/SelectModePanel(Clone)";
        Run("click " + title + "/Buttons/SelectModeBtn", "frames 2", "click " + panel + "/Button0", "click " + panel + "/Button1");
        Application.logMessageReceived -= log;
        Assert.Equal(new[] { "匹配模式", "关卡模式" }, logs.FindAll(l => l.EndsWith("模式")));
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
            if (line == null) Thread.Sleep(Timeout.Infinite);
            return line;
        }
    }

    [Fact]
    public void QuitEndsTheProgramWithTheSettingsSaved()
    {
        string dir = NewData(), panel = title + "/KeyConfigPanel(Clone)";
        Fresh();
        Console.SetIn(new OpenInput("frames 100", "click " + title + "/Buttons/KeyConfigBtn", "frames 1",
            "click " + panel + "/Keys/KeyBtnCfg(Clone)[6]", "frames 1", "key Z", "frames 1", "click " + panel + "/Ok", "frames 1",
            "click " + title + "/Buttons/QuitGameBtn", "frames 1"));
        Assert.True(Task.Run(() => Program.Main(new[] { dir })).Wait(60000));
        var saved = (List<KeyConfigPanelCtl.KeyInfo>)new PrefsSaveManager("Game").Get("Player1_KeyConfig");
        Assert.Equal(new KeyConfigPanelCtl.KeyInfo("AttackA", KeyCode.Z), saved[6]);
    }
}
