/*
 * The scene the Unity player would load: the main camera, the GameManager object with the UI and
 * world roots that GameManager.Awake looks up, and the loading panel. Build points the engine
 * stand-in at the data folder as a player build and wakes the GameManager; Frame runs one frame.
 * The loading panel belongs to the scene, so its view is read here, not by the game's loading.
 */
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    public const float frameTime = 1 / 60f;
    /// <summary>
    /// Frames keep to the clock (the program), or run as fast as they can (tests).
    /// </summary>
    public static bool realTime;
    public static GameObject root;
    static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
    static double next;

    public static GameObject Build(string dataDir)
    {
        EngineLoop.SetPaths(dataDir, dataDir, false);

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        camera.AddComponent<AimMove>();
        camera.AddComponent<Skybox>();
        camera.AddComponent<CameraLockCtl>();

        root = new GameObject("GameManager");
        root.SetActive(false);
        root.AddComponent<AudioSource>();
        root.AddComponent<AudioSource>();
        root.AddComponent<ErrorDisplay>();
        var ui = Child(root, "UIRoot");
        ui.AddComponent<Canvas>();
        ui.AddComponent<CanvasScaler>();
        ui.AddComponent<PanelCtl>();
        Child(ui, "Camera").AddComponent<Camera>();
        Child(ui, "Ping").AddComponent<Text>();
        var shady = Child(ui, "Shady");
        shady.AddComponent<Image>();
        shady.AddComponent<ShadyCtl>();
        Child(root, "ObjRoot");

        var gm = root.AddComponent<GameManager>();
        gm.sendText = Child(ui, "SendText").AddComponent<Text>();
        gm.difLevelText = Child(ui, "DifLevel").AddComponent<Text>();
        var view = AssetBundle.LoadFromMemory(File.ReadAllBytes(dataDir + "/Res/LocalResources/Prefab/UI/ResourcesLoadPanel.prefab")).mainAsset as GameObject;
        gm.resPanel = Object.Instantiate(view, ui.transform).GetComponent<ResourcesLoadPanel>();
        root.SetActive(true);
        next = clock.Elapsed.TotalMilliseconds;
        return root;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static void Frame()
    {
        if (realTime)
        {
            next += 1000.0 / 60;
            int wait = (int)(next - clock.Elapsed.TotalMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }
        EngineLoop.RunFrame(frameTime);
    }

    /// <summary>
    /// As the player does on quitting: every object goes, so each OnDestroy runs (GameManager's
    /// saves the settings).
    /// </summary>
    public static void Quit()
    {
        EngineLoop.Reset();
    }
}
