/*
 * Static front end that forwards prefab, sprite, material, mesh and audio lookups to ResManager
 * under fixed folder prefixes, and sound and music calls to GameManager.instance. It reports frame
 * times scaled by a separate worldTimeScale. Instantiate clones a prefab and, in
 * GameManager.resTestMode, reapplies the PrefabResInfo found under the prefab's relative path plus
 * ".info". PrefsSaveManager instances are cached by name in a static dictionary until GameExit
 * saves them all and clears it. CheckCopyPath prepares the persistent data folder and seeds it
 * from StreamingAssets.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using S.Serialize;

/// <summary>
/// 游戏的静态入口:预设体,资源,声音,时间,路径与本地保存
/// </summary>
public static class Game
{
    /// <summary>
    /// 游戏速度,与Time.timeScale分开(受击停顿,慢动作)
    /// </summary>
    public static float worldTimeScale = 1;

    public static bool isEditor { get { return Application.isEditor; } }
    public static bool isPlaying { get { return Application.isPlaying; } }
    public static bool isEditorAndNoPlaying { get { return isEditor && !isPlaying; } }

    public static string persistentDataPath { get { return Application.persistentDataPath; } }
    public static string persistentDataPathUrl { get { return "file://" + persistentDataPath; } }
    public static string streamingAssetsPathUrl { get { return (Application.platform == RuntimePlatform.Android ? "" : "file://") + Application.streamingAssetsPath; } }

    #region 预设体
    /// <summary>
    /// 获得已载入的预设体模板(未实例化),路径相对于LocalResources/Prefab/
    /// </summary>
    static GameObject Prefab(string path)
    {
        return ResManager.GetRes<GameObject>("LocalResources/Prefab/" + path + ".prefab");
    }
    /// <summary>
    /// For example, UIObj("Main") looks up "LocalResources/Prefab/UI/Main.prefab".
    /// </summary>
    public static GameObject UIObj(string name) { return Prefab("UI/" + name); }
    public static GameObject SObj(string name) { return Prefab("System/" + name); }
    public static GameObject EObj(string name) { return Prefab("Effect/" + name); }
    public static GameObject CObj(string name) { return Prefab("Chara/" + name); }
    public static GameObject AObj(string name) { return Prefab("Arrow/" + name); }
    public static GameObject SceneObj(string name) { return Prefab("Scene/" + name); }

    /// <summary>
    /// 实例化预设体并返回其上的组件,资源模式下同ResManager.GetGameObject读取预设体资源信息
    /// </summary>
    public static T Instantiate<T>(GameObject prefab) where T : Component
    {
        GameObject go = Object.Instantiate(prefab);
        PrefabResInfo info;
        if (GameManager.resTestMode && SerializeHelp.prefabInfoDic.TryGetValue(SerializeHelp.GetResObjectRelativePath(prefab) + ".info", out info))
        {
            info.ReadPrefabResInfo(go);
        }
        // If the prefab has no T component this returns null, but the clone still stays in the
        // scene.
        return go.GetComponent<T>();
    }
    #endregion

    #region 资源
    public static Sprite Spt(string path) { return ResManager.GetSprite(path); }
    public static Material Mat(string path) { return ResManager.GetMaterial(path); }
    public static Mesh Mesh(string path) { return ResManager.GetMesh(path); }
    public static AudioClip Snd(string name, string suffix) { return ResManager.GetAudio("Sound/" + name, suffix); }
    public static AudioClip Bgm(string name, string suffix) { return ResManager.GetAudio("Bgm/" + name, suffix); }
    #endregion

    #region 声音
    /// <summary>
    /// 在摄像机处播放音效(界面音效)
    /// </summary>
    public static void PlaySound(string name, string suffix, float volume, float pitch)
    {
        // Camera.main must exist; its position at the moment of the call is used.
        PlaySound(name, suffix, Camera.main.transform.position, volume, pitch);
    }
    public static void PlaySound(string name, string suffix, Vector3 position, float volume = 1, float pitch = 1)
    {
        GameManager.instance.PlaySound(name, suffix, position, volume, pitch);
    }
    /// <summary>
    /// 切换背景音乐,name为空时渐隐为静音
    /// </summary>
    public static void SwapBGM(string name, string suffix = "mp3", float speed = 1, bool toLastTime = true)
    {
        GameManager.instance.SwapBgm(name, suffix, speed, toLastTime);
    }
    #endregion

    #region 时间
    /// <summary>
    /// 帧间隔,timeScale为true时乘以worldTimeScale,否则为不受任何缩放(暂停,停顿)影响的真实时间
    /// </summary>
    public static float RealDeltaTime(bool timeScale = true)
    {
        // Time.deltaTime already includes Time.timeScale, so the scaled result applies both
        // scales: 0.02 with worldTimeScale 0.5 gives 0.01. The unscaled branch ignores both.
        return timeScale ? Time.deltaTime * worldTimeScale : Time.unscaledDeltaTime;
    }
    public static float RealFixedDeltaTime(bool timeScale = true)
    {
        // Time.fixedDeltaTime is the fixed step setting, so the unscaled branch drops only
        // worldTimeScale.
        return timeScale ? Time.fixedDeltaTime * worldTimeScale : Time.fixedDeltaTime;
    }
    #endregion

    #region 本地保存
    static Dictionary<string, PrefsSaveManager> psmDic = new Dictionary<string, PrefsSaveManager>();

    /// <summary>
    /// 按名字获得本地保存管理器(Save/name.save),本次运行中共用一个
    /// </summary>
    public static PrefsSaveManager PSM(string name)
    {
        PrefsSaveManager psm;
        // The first call for a name creates the manager; later calls return the same instance.
        if (!psmDic.TryGetValue(name, out psm))
        {
            psm = new PrefsSaveManager(name);
            psmDic[name] = psm;
        }
        return psm;
    }

    /// <summary>
    /// 确保沙盒路径的文件夹存在,沙盒中没有该文件时从StreamingAssets拷贝默认文件
    /// </summary>
    public static void CheckCopyPath(string path)
    {
        string aim = persistentDataPath + "/" + path;
        string org = Application.streamingAssetsPath + "/" + path;
        // CreateDirectory builds any missing parent folders and does nothing if the folder already
        // exists.
        Directory.CreateDirectory(Path.GetDirectoryName(aim));
        // An existing persistent file is never overwritten, and if neither file exists nothing is
        // copied.
        if (!File.Exists(aim) && File.Exists(org))
        {
            File.Copy(org, aim);
        }
    }

    /// <summary>
    /// 退出游戏:保存所有本地保存管理器
    /// </summary>
    public static void GameExit()
    {
        foreach (var psm in psmDic.Values)
        {
            psm.Save();
        }
        // The cache is cleared after saving, so a later PSM call builds a new manager for that
        // name.
        psmDic.Clear();
    }
    #endregion
}
