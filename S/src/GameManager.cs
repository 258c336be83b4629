/*
 * Central singleton MonoBehaviour that starts the game and holds shared state. Awake loads the
 * hot-update assemblies, language packs and key configuration, finds the UI and object roots and
 * cameras, and adds the network communicators. It then runs the staged resource load when
 * resTestMode is true, and otherwise opens the title panel. The staged load copies version-listed
 * files into persistent storage on Android and iPhone when the stored version differs. It then
 * loads them in three suffix-filtered passes, and each pass finishes when CheckResourcesLoaded
 * empties its pending dictionary. Update drives the BGM crossfade, world time-scale recovery, the
 * queued CDTimer tasks and the menu key, while static wrappers route tasks and UDP sends through
 * the single instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using S;
using S.Serialize;
using S.Net;
using Debug = UnityEngine.Debug;
public class GameManager : NetSeniorSender
{
    #region 静态类
    //游戏模式
    public enum Mode
    {
        None,   //单机模式
        Server,        //服务器模式
        Client    //客户端模式
    }
    //游戏状态
    public enum GameState
    {
        None, //无状态
        JoinGame, //加入游戏状态
        CraeteGame, //进入创建游戏界面状态
        StartGame, //游戏状态
    }
    /// <summary>
    /// Holds one language, built from every .txt file of one language folder. Non-base files are
    /// indexed by their header name, and the five well-known names are also exposed as properties.
    /// </summary>
    public class LanguagePack
    {
        public string name; //语言包名称
        //语言包数据
        public Dictionary<string, LGPackContentInfo> contentInfoDic = new Dictionary<string, LGPackContentInfo>();
        public List<LGPackContentInfo> contentInfoList = new List<LGPackContentInfo>();
        string[] filePathArray;
        /// <summary>
        /// A file named Base goes only into baseInfo and is left out of contentInfoList and
        /// contentInfoDic. Two files with the same header name make contentInfoDic.Add throw.
        /// </summary>
        public LanguagePack(string[] filePathArray)
        {
            this.filePathArray = filePathArray;
            foreach (string filePath in filePathArray)
            {
                LGPackContentInfo info = new LGPackContentInfo(filePath);
                if (info.name == "Base") //基础包必须存在
                {
                    baseInfo = info;
                }
                else
                {
                    if (info.name == "System_Tips")
                    {
                        tipsInfo = info;
                    }
                    else if (info.name == "System_Key")
                    {
                        keyInfo = info;
                    }
                    else if (info.name == "System_UI")
                    {
                        uiInfo = info;
                    }
                    else if (info.name == "Chara_Name")
                    {
                        charaNameInfo = info;
                    }
                    contentInfoList.Add(info);
                    contentInfoDic.Add(info.name, info);
                }


            }
            // Substitution runs only after the whole loop, so the Base file can sit anywhere in
            // filePathArray and every other pack still receives its replacements.
            for (int i = 0; i < contentInfoList.Count; i++)
            {
                contentInfoList[i].ReplaceKeyValue(baseInfo);
            }

        }
        //基础语言文本
        public LGPackContentInfo baseInfo
        {
            get;
            private set;
        }
        //系统提示
        public LGPackContentInfo tipsInfo
        {
            get;
            private set;
        }
        //系统按键
        public LGPackContentInfo keyInfo
        {
            get;
            private set;
        }
        //系统UI
        public LGPackContentInfo uiInfo
        {
            get;
            private set;
        }
        //角色名
        public LGPackContentInfo charaNameInfo
        {
            get;
            private set;
        }
    }
    public class LGPackContentKVInfo
    {
        public string key = string.Empty;
        public string value = string.Empty;
        public LGPackContentKVInfo() { }
        public LGPackContentKVInfo(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }
    /// <summary>
    /// One parsed language file: a header line followed by key/value entries, kept both in file
    /// order (kvInfoList) and by key (kvInfoDic).
    /// </summary>
    public class LGPackContentInfo
    {
        public string name;
        public string type;
        public Dictionary<string, LGPackContentKVInfo> kvInfoDic = new Dictionary<string, LGPackContentKVInfo>();
        public List<LGPackContentKVInfo> kvInfoList = new List<LGPackContentKVInfo>();

        /// <summary>
        /// The text is split on '\n' only, so each line keeps its trailing '\r' when the file uses
        /// CRLF endings. That is why the type checks below compare against "Line\r" and
        /// "Multiline\r".
        /// </summary>
        public LGPackContentInfo(string filePath)
        {
            string fileContent = GameHelp.BytesToString(GameHelp.ReadFile(filePath));
            List<string> lineInfo = new List<string>(fileContent.Split('\n'));
            if (lineInfo.Count > 0)
            {
                // The header is split at '@'. The name is the second space-separated word before
                // '@', and the type is everything after it: a header "A B@Line\r" gives name "B"
                // and type "Line\r". Both are set only when the file has more than one line.
                string[] typeInfo = lineInfo[0].Split('@');
                if (lineInfo.Count > 1)
                {
                    name = typeInfo[0].Split(' ')[1];
                    type = typeInfo[1];
                    lineInfo.RemoveAt(0);//移除第一行的类型信息
                    if (type == "Line\r") //单行文本信息
                    {
                        foreach (string line in lineInfo)
                        {
                            LGPackContentKVInfo info = new LGPackContentKVInfo();
                            // Only the first two colon-separated parts are used, so "k:a:b" stores
                            // value "a". Lines without a colon are skipped.
                            string[] kv = line.Split(':');
                            if (kv.Length > 1)
                            {
                                info.key = kv[0];
                                info.value = kv[1].TrimEnd('\r');
                                // A repeated key replaces the dictionary entry, but both entries
                                // stay in kvInfoList, so ReplaceKeyValue processes both.
                                kvInfoDic[info.key] = info;
                                kvInfoList.Add(info);
                            }
                        }
                    }
                    else if (type == "Multiline\r") //多行文本
                    {
                        // Multiline blocks are a key line "key:" followed by value lines up to the
                        // next empty line or lone "\r". Any text after the colon on the key line
                        // is ignored.
                        for (int i = 0; i < lineInfo.Count - 1;)
                        {
                            LGPackContentKVInfo info = new LGPackContentKVInfo();
                            string line = lineInfo[i];
                            string[] kv = line.Split(':');
                            if (kv.Length < 2)
                            {
                                i++;
                                continue;
                            }
                            info.key = kv[0];
                            // With no separator line, the value runs to the end of the file.
                            int endLine = lineInfo.Count;
                            for (int j = i + 1; j < lineInfo.Count; j++)
                            {
                                if (lineInfo[j] == string.Empty || lineInfo[j] == "\r")
                                {
                                    endLine = j;
                                    break;
                                }
                            }

                            string value = string.Empty;
                            // Value lines are joined with '\n' and keep their own '\r'. The lines
                            // "x\r" and "y\r" become "x\r\ny\r".
                            for (int j = i + 1; j < endLine; j++)
                            {
                                value += lineInfo[j];
                                if (j < endLine - 1)
                                    value += '\n';
                            }
                            info.value = value;
                            // Skips past the separator line, so the next key search starts on the
                            // line after it.
                            i = endLine + 1;
                            kvInfoDic[info.key] = info;
                            kvInfoList.Add(info);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 替换关键词
        /// </summary>
        /// <param name="baseInfo"></param>
        public void ReplaceKeyValue(LGPackContentInfo baseInfo)
        {
            // Rewrites every value in place in four steps: base-pack substitution, percent
            // colouring, +/- colouring, then level colour tags. Running it twice on the same pack
            // would wrap the already-coloured text again.
            for (int i = 0; i < kvInfoList.Count; i++)
            {
                LGPackContentKVInfo kvinfo = kvInfoList[i];
                for (int j = 0; j < baseInfo.kvInfoList.Count; j++)
                {
                    LGPackContentKVInfo baseInfokv = baseInfo.kvInfoList[j];
                    // A plain substring replace, applied in base-list order. A base key that
                    // appears inside ordinary words is replaced there too, and a later base key
                    // can match text that an earlier one inserted.
                    kvinfo.value = kvinfo.value.Replace(baseInfokv.key, baseInfokv.value);    //将当前语言包的关键词替换为基础语言包的文本
                }
                // The percent tags are added before the +/- pass. The inserted tag text contains
                // no '+' or '-', so those two replacements touch only the original signs.
                kvinfo.value = ReplacePercent(kvinfo.value);     //将%替换为颜色编码
                kvinfo.value = kvinfo.value.Replace("-", "<color=#ff3020>-</color>");   //将 - 替换为颜色编码
                kvinfo.value = kvinfo.value.Replace("+", "<color=#50ff50>+</color>");  //将 + 替换为颜色编码
                // Replaces the placeholders "<color=#Lv0" to "<color=#Lv8" with the hex string
                // from ColorHelp for that level, which leaves a normal colour tag.
                for (int j = 0; j < 9; j++)
                {
                    kvinfo.value = kvinfo.value.Replace("<color=#Lv" + j, "<color=#" + ColorHelp.To16BitStr(ColorHelp.GetLvColor(j, 1)));
                }
            
            }
        }
        /// <summary>
        /// 将文本中的%替换为颜色标签
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string ReplacePercent(string str)
        {
            // Colours the first "digits%" run, then recurses on the text before and after it. "Atk
            // 15% and 3%" finds '%' at index 6 and digits "15", giving start "Atk " and end " and
            // 3%". The recursion on the end wraps "3%", so both percentages end up inside colour
            // tags.
            int _persentIndex = str.IndexOf("%");  //找到%符号索引
            if (_persentIndex != -1)
            {
                string count = string.Empty;
                // Walks left from the '%' and collects digits until the first non-digit or the
                // start of the string.
                for (int i = _persentIndex - 1; i >= 0; i--)  //获取%前面的正整数
                {
                    string curr = str.Substring(i, 1);
                    if ("0123456789".Contains(curr))
                    {
                        count = curr + count;
                    }
                    else
                    {
                        break;
                    }
                }
                int countInt = 0;
                // When no digit precedes the first '%', count is empty, TryParse fails and the
                // string is returned unchanged. Any later '%' in it is then left uncoloured. A
                // digit run too long for an int fails the same way.
                if (int.TryParse(count, out countInt)) //转换为int
                {
                    // Cuts the string into three parts: the text before the digits, the digits
                    // plus '%', and the text after the '%'. start and end leave out the coloured
                    // part, so the recursion cannot wrap it twice.
                    string oldValue = str.Substring(_persentIndex - count.Length, count.Length + 1);  //获取 整数+% 部分
                    string newValue = "<color=#ffff00>" + oldValue + "</color>";  //将 整数+% 添加颜色标签
                    string start = str.Substring(0, _persentIndex - count.Length);   //获取语句前半部分
                    string end = str.Substring(_persentIndex + 1, str.Length - 1 - _persentIndex);   //后半部分
                    start = ReplacePercent(start);  //检查语句前半部分是否有%
                    end = ReplacePercent(end);     //检查语句后半部分是否有%
                    str = start + newValue + end;        //合成新语句
                    return str;
                }
            }
            return str;
        }
    }
    /// <summary>
    /// 音频状态信息
    /// </summary>
    class AudioStateInfo
    {
        /// <summary>
        /// Remembers one BGM's playback position, keyed by name plus suffix, so SwapBgm can resume
        /// a track where it stopped.
        /// </summary>
        public string audioName;
        public float timer;
    }
    #endregion
    /// <summary>
    /// Set in Awake or found lazily by the instance getter, whichever runs first.
    /// </summary>
    static GameManager _instance;
    public CameraLockCtl cameraLockCtl;
    public bool compressedSprite = false;

    #region RS主机
    public int port;
    #endregion
    /// <summary>
    /// -1 is the initial value until a server player id is assigned.
    /// </summary>
    public static int serverPlayerID = -1;
    public static Transform objRoot;
    static Transform _uiRoot;
    public static PlayerControler player1Ctl;   //单机下的唯一玩家控制器
    public static float seRate;
    public static float audioRate = 1;
    public static float bgmRate;
    public static float cameraViewRate = 1;
    public bool _resTestMode = false;
    /// <summary>
    /// recoveryWorldTimeScaleState switches on the per-frame easing in RecoveryWorldTimeScale, and
    /// recoveryWorldTimeScaleSpeed sets how fast that easing runs.
    /// </summary>
    bool recoveryWorldTimeScaleState;
    float recoveryWorldTimeScaleSpeed = 1;
    public int FPSLimit = 60;
    public static int myPlayerID;
    public static PlayerControler serverPlayerCtl;
    public static PlayerInfo self;
    AudioListener audioListener;
    public bool connectState;
    public ResourcesLoadPanel resPanel;
    public ParticleSystem ps;
    ResourcesVersionInfo lastVersionInfo;
    public bool combineSprite;
    public static LanguagePack languagePack;
    public Text sendText;
    public Text difLevelText;
    Coroutine updateClientNetTimeCoroutine;
    float lastPlayTime;
    /// <summary>
    /// Player controllers keyed by player id. In networked mode Update reads the local one through
    /// myPlayerID.
    /// </summary>
    public DictionaryList<int, PlayerControler> playerControlerList = new DictionaryList<int, PlayerControler>();
    /// <summary>
    /// Asset-bundle paths already requested. LoadAssetBundle uses it to skip a second download of
    /// the same path, and the shown code never removes entries from it.
    /// </summary>
    Dictionary<string, ResKeyInfo> assetsDic = new Dictionary<string, ResKeyInfo>();
    static Camera _uiCamera;
    /// <summary>
    /// Lazily finds the child named "Camera" under uiRoot. Unity's null check also treats a
    /// destroyed camera as null, which triggers a new lookup.
    /// </summary>
    public static Camera uiCamera
    {
        get
        {
            if (_uiCamera == null)
            {
                _uiCamera = uiRoot.Find("Camera").GetComponent<Camera>();
            }
            return _uiCamera;
        }
    }
    static Camera _mainCamera;
    /// <summary>
    /// Caches Camera.main and queries it again only when the cached camera is null or destroyed.
    /// </summary>
    public static Camera mainCamera
    {
        get
        {
            if (_mainCamera == null)
            {
                _mainCamera = Camera.main;
            }
            return _mainCamera;
        }
    }
    public static BoxCollider groundCollider;
    public static Mode mode = Mode.None;
    public static GameState gameState = GameState.None;
    /// <summary>
    /// All three flags come from the single static mode, so exactly one of them is true at a time.
    /// </summary>
    public static bool isServer { get { return mode == Mode.Server; } }
    public static bool isClient { get { return mode == Mode.Client; } }
    public static bool isStandaloneMode { get { return mode == Mode.None; } }
    public ErrorDisplay errorDisplay
    {
        get;
        private set;
    }
    List<CDTimer> cdTimerTaskList = new List<CDTimer>();
    /// <summary>
    /// Falls back to FindObjectOfType when accessed before Awake assigns _instance.
    /// LoadHotUpdateDll, called from Awake, reaches this through AddTask.
    /// </summary>
    public static GameManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameManager>();
            }
            return _instance;
        }
    }
    public static void ClearAllTask()
    {
        instance.cdTimerTaskList.Clear();
    }
    /// <summary>
    /// Queues a CDTimer that Update renews every frame. The timeSacle flag is passed to CDTimer
    /// unchanged.
    /// </summary>
    CDTimer _AddTask(float time, EventInfo eventInfo, bool timeSacle = true)
    {
        CDTimer timer = new CDTimer(time, eventInfo, timeSacle);
        cdTimerTaskList.Add(timer);
        return timer;
    }
    /// <summary>
    /// 添加任务
    /// </summary>
    /// <param name="time"></param>
    /// <param name="eventInfo"></param>
    /// <param name="timeSacle"></param>
    public static CDTimer AddTask(float time, EventInfo eventInfo, bool timeSacle = true)
    {
        return instance._AddTask(time, eventInfo, timeSacle);
    }
 
    /// <summary>
    /// These static wrappers forward to the NetSeniorSender send methods of the single instance, so
    /// callers need no GameManager reference.
    /// </summary>
    public static void SUdpSendAll(EventInfo eventInfo, NMI nmi, params object[] objs)
    {
        instance.UdpSendAll(eventInfo, nmi, objs);
    }

    public static void SUdpSend(EventInfo eventInfo, NMI nmi, S.Net.IPInfo ipInfo, params object[] objs)
    {
        instance.UdpSend(eventInfo, nmi, ipInfo, objs);
    }
    public static void SUdpSendAllExcept(EventInfo eventInfo, PlayerInfo playerInfo, NMI nmi, params object[] objs)
    {
        instance.UdpSendAllExcept(eventInfo, playerInfo, nmi, objs);
    }
    public static void SUdpSendAllExceptSelf(EventInfo eventInfo, NMI nmi, params object[] objs)
    {
        instance.UdpSendAllExceptSelf(eventInfo, nmi, objs);
    }
    /// <summary>
    /// 移除CD任务
    /// </summary>
    /// <param name="timer"></param>
    public static void RemoveTimerTask(CDTimer timer)
    {
        // Removing a timer that is not queued is harmless, because List.Remove just returns false.
        instance.cdTimerTaskList.Remove(timer);
        timer = null;
    }
    /// <summary>
    /// 资源测试模式
    /// </summary>
    public static bool resTestMode { get { return instance._resTestMode && Game.isEditor || !Game.isEditor; } }
    /// <summary>
    /// Runs every frame from Update. After SetWorldTimeScale's lock time has passed, it eases
    /// Game.worldTimeScale back toward 1.
    /// </summary>
    public void RecoveryWorldTimeScale()
    {
        if (!recoveryWorldTimeScaleState)
        {
            return;
        }
        // The lerp is unclamped, so a factor Time.deltaTime * speed above 1 overshoots past 1. The
        // check below still snaps the value to exactly 1. With speed 1 and a 0.02 s frame, the
        // scale moves from 0 to 0.02 on the first frame and closes 2% of the remaining gap each
        // frame after.
        Game.worldTimeScale = Mathf.LerpUnclamped(Game.worldTimeScale, 1, Time.deltaTime * recoveryWorldTimeScaleSpeed);
        // The snap ends the easing, because the lerp alone would only approach 1 without reaching
        // it.
        if (Game.worldTimeScale > 0.99f)
        {
            Game.worldTimeScale = 1;
            recoveryWorldTimeScaleState = false;
        }
    }
    /// <summary>
    /// Sets the world time scale to scale at once, holds it for lockTime, then lets
    /// RecoveryWorldTimeScale ease it back to 1.
    /// </summary>
    public void SetWorldTimeScale(float lockTime, EventInfo eventInfo = null, float speed = 1, float scale = 0)
    {
        recoveryWorldTimeScaleSpeed = speed;
        Game.worldTimeScale = scale;
        // Both tasks pass false as the timeSacle flag to CDTimer.
        AddTask(lockTime, new EventInfo((EventInfo e) =>
        {
           
            recoveryWorldTimeScaleState = true;
        }), false);
        if (eventInfo != null)
        {
            // The optional callback fires 1/speed seconds after the lock ends. With lockTime 0.5
            // and speed 2 it fires at 1.0 s.
            AddTask(lockTime + 1 / speed, eventInfo, false);
        }
    }
    /// <summary>
    /// UI根节点
    /// </summary>
    public static Transform uiRoot
    {
        // Lazily finds the child named "UIRoot" of the instance. Awake fills it earlier, from its
        // own transform.
        get
        {
            if (_uiRoot == null)
            {
                _uiRoot = instance.transform.Find("UIRoot").transform;
            }
            return _uiRoot;
        }
    }
    /// <summary>
    /// 设置对象的父节点
    /// </summary>
    /// <param name="com"></param>
    /// <param name="resize"></param>
    public static void SetObjParent(Component com, bool resize = false)
    {
        // resize is passed as SetParent's worldPositionStays. false keeps the local position,
        // rotation and scale, and true keeps the world pose.
        com.transform.SetParent(objRoot, resize);
    }
    /// <summary>
    /// 设置UI的父节点
    /// </summary>
    /// <param name="com"></param>
    /// <param name="resize"></param>
    public static void SetUIParent(Component com, bool resize = false)
    {
        com.transform.SetParent(uiRoot, resize);
    }
    static PanelCtl _UIRootPanelCtl;
    /// <summary>
    /// UIRoot节点的PanelCtl组件
    /// </summary>
    public static PanelCtl UIRootPanelCtl
    {
        get
        {
            if (_UIRootPanelCtl == null)
            {
                _UIRootPanelCtl = uiRoot.GetComponent<PanelCtl>();
            }
            return _UIRootPanelCtl;
        }
    }
    /// <summary>
    /// Ping标签
    /// </summary>
    public Text pingLabel
    {
        get;
        set;
    }

    /// <summary>
    /// 服务器地址 (a setting: runs and tests point it at 127.0.0.1 and a free port)
    /// </summary>
    public static IPEndPoint serverEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 25225);
    public static float localRate;
    /// <summary>
    /// 服务器IP信息
    /// </summary>
    public static IPInfo serverIP
    {
        get;
        set;
    }
    /// <summary>
    /// Lazily read from uiRoot. Awake may already have filled _canvasScaler from objRoot, and in
    /// that case this getter returns that one instead.
    /// </summary>
    public CanvasScaler canvasScaler
    {
        get
        {
            if (_canvasScaler == null)
            {
                _canvasScaler = uiRoot.GetComponent<CanvasScaler>();
            }
            return _canvasScaler;
        }
    }

    /// <summary>
    /// The coroutine ends immediately. The loading itself continues through the WWW coroutines and
    /// callbacks that LoadAllResourcesByVersionFile starts.
    /// </summary>
    IEnumerator IELoadResource()
    {
        resPanel.gameObject.SetActive(true);
        LoadAllResourcesByVersionFile();  //载入跟版本文件中的所有方式
        yield break;
    }

    /// <summary>
    /// Stops the client time coroutine, releases unreferenced assets, then quits the application.
    /// </summary>
    void GameQuit()
    {
        StopCoroutine(updateClientNetTimeCoroutine);
        Resources.UnloadUnusedAssets();
        Application.Quit();
    }
    /// <summary>
    /// Each loaded or skipped resource removes its path from the pass's pending dictionary. The
    /// pass callback fires when the dictionary becomes empty.
    /// </summary>
    public void CheckResourcesLoaded(Dictionary<string, ResKeyInfo> resInfoDic, ResKeyInfo keyInfo, EventInfo eventInfo)
    {
        resInfoDic.Remove(keyInfo.path);
        if (resInfoDic.Count == 0)
        {
            eventInfo.Invoke();
        }
    }
    /// <summary>
    /// Loads one pass. Only entries whose lower-case suffix occurs in typeSuffix are kept, and each
    /// loaded object is registered under "FullTypeName/relativePath". The match is a substring test
    /// on the space-separated list, not a whole-word test.
    /// </summary>
    public void LoadAimResources(List<ResKeyInfo> resInfoList, EventInfo eventInfo = null, string typeSuffix = ".spt .tex")
    {
        Dictionary<string, ResKeyInfo> resDic = new Dictionary<string, ResKeyInfo>();
        List<ResKeyInfo> aimResKeyInfoList = new List<ResKeyInfo>();
        #region 筛选资源
        for (int i = 0; i < resInfoList.Count; i++)
        {
            ResKeyInfo keyInfo = resInfoList[i];
            string suffixName = GameHelp.GetFileSuffixName(keyInfo.path).ToLower();
            if (typeSuffix.Contains(suffixName))
            {
                resDic[keyInfo.path] = keyInfo;
                aimResKeyInfoList.Add(keyInfo);
            }
        }
        #endregion
        // A pass with nothing to load completes at once, so the chain in LoadResources still moves
        // on.
        if (resDic.Count == 0)
        {
            eventInfo.Invoke();
        }
        #region 加载筛选出来的资源
        for (int i = 0; i < aimResKeyInfoList.Count; i++)
        {
            ResKeyInfo keyInfo = aimResKeyInfoList[i];
            string path = keyInfo.path;
            // StreamRes entries are loaded from persistent storage. StreamRoot entries are only
            // counted, and any other resType is neither loaded nor counted.
            if (keyInfo.resType == ResType.StreamRes)
            {
                // The registration key uses the path after "Res/", while the file itself is read
                // from the full keyInfo.path.
                path = SerializeHelp.GetRelativePath(path, "Res/");
                string suffix = GameHelp.GetFileSuffixName(keyInfo.path).ToLower();
                string name = GameHelp.GetFileName(GameHelp.GetFileNameUnSuffix(path));
                if (suffix == "tex")
                {
                    //Texture载入完成
                    LoadAssetFile(Game.persistentDataPathUrl + "/" + keyInfo.path, new EventInfo((EventInfo _e) =>
                    {
                        // LoadAssetFile callbacks get the ResKeyInfo and the pass callback as
                        // params 0 and 1, and the WWW and its bytes as invoke params 0 and 1.
                        ResKeyInfo _keyInfo = _e.GetParams<ResKeyInfo>(0);
                        EventInfo _eventInfo = _e.GetParams<EventInfo>(1);
                        WWW www = _e.GetInvokeParams<WWW>(0);
                        byte[] bytes = www.bytes;
                        if (bytes != null && bytes.Length > 0)
                        {
                            SerializeTextureInfo serInfo = new SerializeTextureInfo(bytes);
                            Texture2D tex = serInfo.NewTexture2D();
                            // The whole texture is always registered. The sprites cut from it are
                            // handled below.
                            string texKey = typeof(Texture2D).FullName + "/" + path;
                            SerializeHelp.AddResObjForKey(texKey, tex);
                            if (serInfo.sprite)
                            {
                                string texName = GameHelp.GetFileNameUnSuffix(path);
                                if (serInfo.spritesheet.Count == 1)
                                {
                                    // With compressedSprite on, sprites are not created here. Each
                                    // sprite rectangle is copied out as its own texture into
                                    // texInfoList, and LoadResources packs those textures once
                                    // this pass has finished.
                                    if (!compressedSprite)
                                    {
                                        List<Sprite> sprites = serInfo.GetAllSprite(tex);
                                        SerializeHelp.AddResObj(texName + ".spt", sprites[0]);
                                    }
                                    else
                                    {
                                        SpriteMetaData spriteMetaData = serInfo.spritesheet[0];
                                        texInfoList.Add(new TextureInfo(texName + ".spt", serInfo.GetMetaDataTexture(tex, spriteMetaData), serInfo.spritePixelsPerUnit, spriteMetaData));
                                    }
                                }
                                else
                                {
                                    if (!compressedSprite)
                                    {
                                        List<Sprite> sprites = serInfo.GetAllSprite(tex);
                                        for (int j = 0; j < sprites.Count; j++)
                                        {
                                            SerializeHelp.AddResObj(texName + "@" + sprites[j].name + ".spt", sprites[j]);
                                        }
                                    }
                                    else
                                    {
                                        for (int j = 0; j < serInfo.spritesheet.Count; j++)
                                        {
                                            TextureInfo info = new TextureInfo(texName + "@" + serInfo.spritesheet[j].name + ".spt", serInfo.GetMetaDataTexture(tex, serInfo.spritesheet[j]), serInfo.spritePixelsPerUnit, serInfo.spritesheet[j]);
                                            texInfoList.Add(info);
                                        }
                                    }
                                }

                            }
                        }
                        // Counts the file as done even when it produced no bytes, so one empty
                        // texture cannot stall the pass.
                        CheckResourcesLoaded(resDic, _keyInfo, _eventInfo);
                    }, string.Empty, keyInfo, eventInfo));
                }
                else if (suffix == "ttf")
                {
                    // Asset-bundle callbacks get the WWW, the AssetBundle and its main asset as
                    // invoke params 0 to 2. IELoadAssetBundle does the completion counting, so
                    // these callbacks only register the asset.
                    LoadAssetBundle(Game.persistentDataPathUrl + "/" + keyInfo.path, resDic, keyInfo, eventInfo, new EventInfo((EventInfo e) =>
                    {
                        string objKey = typeof(Font).FullName + "/" + path;
                        Font font = e.GetInvokeParams<Font>(2);
                        SerializeHelp.AddResObjForKey(objKey, font);
                        Debug.Log(font.name);
                    }));
                }
                else if (suffix == "fnt")
                {
                    LoadAssetBundle(Game.persistentDataPathUrl + "/" + keyInfo.path, resDic, keyInfo, eventInfo, new EventInfo((EventInfo e) =>
                    {
                        string objKey = typeof(TextAsset).FullName + "/" + path;
                        TextAsset textAsset = e.GetInvokeParams<TextAsset>(2);
                        SerializeHelp.AddResObjForKey(objKey, textAsset);
                    }));
                }
                else if (suffix == "shader")
                {
                    LoadAssetBundle(Game.persistentDataPathUrl + "/" + keyInfo.path, resDic, keyInfo, eventInfo, new EventInfo((EventInfo e) =>
                    {
                    }));
                }
                else if (suffix == "mat")
                {
                    // Materials load in the second pass, after the first pass has registered
                    // textures and built-in shaders.
                    LoadAssetFile(Game.persistentDataPathUrl + "/" + keyInfo.path, new EventInfo((EventInfo _e) => {
                        ResKeyInfo _keyInfo = _e.GetParams<ResKeyInfo>(0);
                        EventInfo _eventInfo = _e.GetParams<EventInfo>(1);
                        WWW www = _e.GetInvokeParams<WWW>(0);
                        string objKey = typeof(Material).FullName + "/" + path;
                        SerializeMaterialInfo serInfo = new SerializeMaterialInfo(www.bytes);
                        Material mat = serInfo.NewMaterial();
                        SerializeHelp.AddResObjForKey(objKey, mat);
                        CheckResourcesLoaded(resDic, _keyInfo, _eventInfo);
                    }, string.Empty, keyInfo, eventInfo));
                }
                else if (suffix == "wav" || suffix == "ogg" || suffix == "mp3")
                {
                    LoadAssetBundle(Game.persistentDataPathUrl + "/" + keyInfo.path, resDic, keyInfo, eventInfo, new EventInfo((EventInfo e) =>
                    {
                        string objKey = typeof(AudioClip).FullName + "/" + path;
                        AudioClip clip = e.GetInvokeParams<AudioClip>(2);
                        SerializeHelp.AddResObjForKey(objKey, clip);
                    }));
                }
                else if (suffix == "fbx")
                {
                    LoadAssetFile(Game.persistentDataPathUrl + "/" + keyInfo.path, new EventInfo((EventInfo _e) =>
                    {
                        ResKeyInfo _keyInfo = _e.GetParams<ResKeyInfo>(0);
                        EventInfo _eventInfo = _e.GetParams<EventInfo>(1);
                        WWW www = _e.GetInvokeParams<WWW>(0);
                        string objKey = typeof(Mesh).FullName + "/" + path;
                        SerializeMeshInfo serInfo = new SerializeMeshInfo(www.bytes);
                        Mesh mesh = serInfo.NewMesh();
                        SerializeHelp.AddResObjForKey(objKey, mesh);
                        CheckResourcesLoaded(resDic, _keyInfo, _eventInfo);
                    }, string.Empty, keyInfo, eventInfo));
                }
                else if (suffix == "anim")
                {
                    LoadAssetFile(Game.persistentDataPathUrl + "/" + keyInfo.path, new EventInfo((EventInfo _e) => {
                        ResKeyInfo _keyInfo = _e.GetParams<ResKeyInfo>(0);
                        EventInfo _eventInfo = _e.GetParams<EventInfo>(1);
                        WWW www = _e.GetInvokeParams<WWW>(0);
                        string objKey = typeof(SerializeAnimationClipInfo).FullName + "/" + path;
                        // Animation clips are kept as deserialized SerializeAnimationClipInfo
                        // objects, registered under that type's name instead of AnimationClip.
                        SerializeAnimationClipInfo serInfo = SerializeHelp.ReadObjectData<SerializeAnimationClipInfo>(www.bytes, SerializeHelp.FindType.FirstResourceQuote);
                        SerializeHelp.AddResObjForKey(objKey, serInfo);
                        CheckResourcesLoaded(resDic, _keyInfo, _eventInfo);
                    }, string.Empty, keyInfo, eventInfo));
                }
                else if (suffix == "prefab")
                {
                    LoadAssetBundle(Game.persistentDataPathUrl + "/" + keyInfo.path, resDic, keyInfo, eventInfo, new EventInfo((EventInfo e) =>
                    {
                        string objKey = typeof(GameObject).FullName + "/" + path;
                        GameObject prefab = e.GetInvokeParams<GameObject>(2);
                        SerializeHelp.AddResObjForKey(objKey, prefab);
                    }));
                }
                else if (suffix == "info")
                {
                    LoadAssetFile(Game.persistentDataPathUrl + "/" + keyInfo.path, new EventInfo((EventInfo _e) => {
                        ResKeyInfo _keyInfo = _e.GetParams<ResKeyInfo>(0);
                        EventInfo _eventInfo = _e.GetParams<EventInfo>(1);
                        WWW www = _e.GetInvokeParams<WWW>(0);
                        PrefabResInfo infoInfo = new PrefabResInfo(www.bytes);
                        // Prefab info is stored in prefabInfoDic by relative path, not through
                        // AddResObjForKey.
                        SerializeHelp.prefabInfoDic[path] = infoInfo;
                        CheckResourcesLoaded(resDic, _keyInfo, _eventInfo);
                    }, string.Empty, keyInfo, eventInfo));
                }
                else
                {
                    // Suffixes that pass the filter but have no loader here, such as "spt", are
                    // only counted, so the pass can still finish.
                    CheckResourcesLoaded(resDic, keyInfo, eventInfo);
                }
            }
            else if (keyInfo.resType == ResType.StreamRoot)
            {
                CheckResourcesLoaded(resDic, keyInfo, eventInfo);
            }
        }
        #endregion
    }
    /// <summary>
    /// 载入资源
    /// </summary>
    public void LoadResources(List<ResKeyInfo> resInfoList, EventInfo eventInfo = null)
    {
        //载入纹理，字体
        resPanel.title.text = "正在加载(纹理,字体,声效等文件)...";
        // Three nested passes: textures, fonts, meshes and audio; then materials and animations;
        // then prefabs and info. Each pass starts only from the previous pass's completion
        // callback, so everything from earlier suffixes is registered before later ones load.
        LoadAimResources(resInfoList, new EventInfo((EventInfo e) =>
        {
            //载入材质，动画等
            int maxSize = 4096;
            // Sprites cut out in the first pass are packed here at most 4096 pixels in size,
            // before any material loads.
            if (compressedSprite)
            {
                SpritePackManager.PackAllTextures(texInfoList, maxSize);
            }
            resPanel.bar.rate = 0.45f;
            resPanel.bar.Update();
            resPanel.title.text = "正在加载(材质,动画等文件)...";
            LoadAimResources(resInfoList, new EventInfo((EventInfo _e) =>
            {
                //载入预设
                resPanel.title.text = "正在加载(预设文件)...";
                resPanel.bar.rate = 0.75f;
                resPanel.bar.Update();
                LoadAimResources(resInfoList, new EventInfo((EventInfo __e) =>
                {
                    resPanel.bar.rate = 1;
                    resPanel.bar.Update();

                    // The caller's callback runs 0.5 s after the bar reaches 1. The loading panel
                    // is then destroyed, so resPanel must not be used after this point.
                    AddTask(0.5f, new EventInfo((EventInfo ____e) =>
                    {
                        eventInfo.Invoke();
                        stopwatch.Stop();
                        resPanel.gameObject.SetActive(false);
                        Destroy(resPanel.gameObject);
                    }));

                }), ".prefab .info");

            }), ".mat .anim");
        }),".spt .tex .ttf .fnt .fbx .wav .ogg .mp3");
    }
    Stopwatch stopwatch = new Stopwatch();
    List<TextureInfo> texInfoList = new List<TextureInfo>();
    /// <summary>
    /// Reads the version file from persistent storage, replacing the versionInfo argument, and
    /// loads every file it lists. Once all three passes finish, it opens the title panel.
    /// </summary>
    void LoadAllResources(ResourcesVersionInfo versionInfo)
    {
        resPanel.bar.rate = 0.15f;
        resPanel.title.text = "载入预加载资源..";
        BaseResLoadInfo baseResLoadInfo = new BaseResLoadInfo(GameHelp.ReadFile(BaseResLoadInfo.baseResLoadPath));
        List<ResKeyInfo> baseResKeyInfoList = new List<ResKeyInfo>();
        foreach (string path in baseResLoadInfo.resRevetivePathList)
        {
            baseResKeyInfoList.Add(new ResKeyInfo(path, ResType.StreamRes, string.Empty));
        }

        //载入远程资源
        versionInfo = new ResourcesVersionInfo(GameHelp.ReadFile(Game.persistentDataPath + "/version.res"));
        lastVersionInfo = versionInfo;
        resPanel.bar.rate = 0.2f;
        resPanel.title.text = "开始加载剩余资源..";
        Msg.Log("开始载入资源，请稍等...");
        LoadResources(versionInfo.keyList, new EventInfo((EventInfo _e) =>
        {

            TitlePanelCtl.Create();



        }));
    }
    /// <summary>
    /// Entry point of the resource load. It registers Unity's in-memory assets, syncs streaming
    /// assets into persistent storage on phones, then hands over to LoadAllResources.
    /// </summary>
    public void LoadAllResourcesByVersionFile()
    {
        stopwatch.Start();

        resPanel.title.text = "初始化unity自带基础资源...";

        // Built-in shaders, meshes, materials and fonts are registered under "Type/name", so the
        // same lookups that serve the loaded files also find them.
        Shader[] shaders = Resources.FindObjectsOfTypeAll<Shader>();
        foreach (Shader shader in shaders)
        {
            string objKey = typeof(Shader).FullName + "/" + shader.name;
            SerializeHelp.AddResObjForKey(objKey, shader);
        }
        Mesh[] meshes = Resources.FindObjectsOfTypeAll<Mesh>();
        foreach (Mesh mesh in meshes)
        {
            string objKey = typeof(Mesh).FullName + "/" + mesh.name;
            SerializeHelp.AddResObjForKey(objKey, mesh);
        }
        Material[] mats = Resources.FindObjectsOfTypeAll<Material>();
        foreach (Material mat in mats)
        {
            string objKey = typeof(Material).FullName + "/" + mat.name;
            SerializeHelp.AddResObjForKey(objKey, mat);
        }
        Font[] fonts = Resources.FindObjectsOfTypeAll<Font>();
        foreach (Font font in fonts)
        {
            string objKey = typeof(Font).FullName + "/" + font.name;
            SerializeHelp.AddResObjForKey(objKey, font);
        }



        resPanel.bar.rate = 0.05f;
        resPanel.title.text = "正在拷贝沙盒热更文件...";

        // Invoke param 1 of LoadAssetFile is the downloaded byte array.
        LoadAssetFile(Game.streamingAssetsPathUrl + "/version.res", new EventInfo((EventInfo e) =>
        {
            //版本文件载入完成
            //比较每一个文件是否一致，然后拷贝到沙盒
            byte[] bytes = e.GetInvokeParams<byte[]>(1);
            ResourcesVersionInfo versionInfo = new ResourcesVersionInfo(bytes);

            // On desktop and editor platforms nothing is copied, and LoadAllResources runs
            // directly.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) //只有手机才需要拷贝
            {
                string ver = Game.persistentDataPath + "/version.res";
                bool copyStreamingFileTopersis = false;
                // Files are copied when persistent storage has no version file, or when its
                // version differs from the streaming one.
                if (!File.Exists(ver))
                {
                    copyStreamingFileTopersis = true;
                }
                else
                {
                    ResourcesVersionInfo info = new ResourcesVersionInfo(GameHelp.ReadFile(ver));
                    if (info.version != versionInfo.version)
                    {
                        copyStreamingFileTopersis = true;
                    }
                }
                if (copyStreamingFileTopersis)
                {
                    resPanel.bar.rate = 0.1f;
                    resPanel.title.text = "开始拷贝版本文件...";
                    // Writes complete in any order. The counter starts the load only when the
                    // number of files written equals the number of listed files.
                    int count = 0;
                    foreach (ResKeyInfo keyInfo in versionInfo.keyList)
                    { 
                        // keyInfo is passed as param 0, so each callback writes its own file even
                        // though the loop variable moves on.
                        LoadAssetFile(Game.streamingAssetsPathUrl + "/" + keyInfo.path, new EventInfo((EventInfo _e) =>
                        {
                            bytes = _e.GetInvokeParams<byte[]>(1);
                            ResKeyInfo keyinfo = _e.GetParams<ResKeyInfo>(0);
                            GameHelp.WriteFile(Game.persistentDataPath + "/" + keyinfo.path, bytes, FileMode.Create);
                            count++;
                            if (count >= versionInfo.keyList.Count)
                            {
                                LoadAllResources(versionInfo);
                            }
                        }, string.Empty, keyInfo));
                    }
                }
                else
                {
                    LoadAllResources(versionInfo);
                }
            }
            else
            {
                LoadAllResources(versionInfo);
            }

        }));

    }

    /// <summary>
    /// Loads a bundle synchronously from a file in persistent storage and registers its main asset
    /// under the GameObject type key, whatever T is.
    /// </summary>
    void LoadFromMemory<T>(ResKeyInfo keyInfo) where T : UnityEngine.Object
    {
        string path = SerializeHelp.GetRelativePath(keyInfo.path, "Res/");
        string objK = typeof(GameObject).FullName + "/" + path;
        byte[] bytes = GameHelp.ReadFile(Game.persistentDataPath + "/" + keyInfo.path);
        T obj = (AssetBundle.LoadFromMemory(bytes).mainAsset) as T;
        SerializeHelp.AddResObjForKey(objK, obj);
    }

    void Start()
    {
    }
    public Vector2 screenScaler
    {
        get
        {
            // Screen size divided by the canvas reference resolution. 1920x1080 on a 960x540
            // reference gives (2, 2).
            return new Vector2(Screen.width / (canvasScaler.referenceResolution.x), Screen.height / (canvasScaler.referenceResolution.y));
        }
    }
    public float pixelsPerUnit
    {
        get
        {
            return canvasScaler.referencePixelsPerUnit;
        }
    }
    public Vector2 referenceResolution
    {
        get
        {
            return canvasScaler.referenceResolution;
        }
    }
    CanvasScaler _canvasScaler;

    /// <summary>
    /// preAudioSource plays the incoming BGM and lastAudioSource the outgoing one during a
    /// crossfade. Awake takes them from the first two AudioSource components, so at least two must
    /// exist.
    /// </summary>
    AudioSource lastAudioSource, preAudioSource;
    AudioSource[] audioSourceArray;
    #region Bgm
    string lastBgmAddr = string.Empty; //上一个bgm地址
    /// <summary>
    /// Static, so saved positions outlive this instance and a track can resume where it stopped.
    /// </summary>
    static Dictionary<string, AudioStateInfo> audioInfoDic = new Dictionary<string, AudioStateInfo>();  //音频信息
    public void RenewAudioRate()
    {
        // Sets both sources to bgmRate at once. If a crossfade is running, this overrides the
        // volumes UpdateBgmTransition has set.
        preAudioSource.volume = bgmRate;
        lastAudioSource.volume = bgmRate;
    }
    #endregion

    /// <summary>
    /// 加载热更的Dll
    /// </summary>
    public void LoadHotUpdateDll()
    {
        Debug.Log("读取热更的Dll程序集...");
        // Every .dll in the persistent Dll folder is loaded and registered with SerializeHelp
        // before the language packs and key configuration are read.
        string[] files = Directory.GetFiles(Game.persistentDataPath + "/Dll", "*.dll");
        for (int i = 0; i < files.Length; i++)
        {
            Assembly ass = Assembly.LoadFile(files[i]);
            SerializeHelp.AddAssembly(ass);
        }
        LoadMultiLanguagePack();
        Debug.Log("载入按键配置...");
        KeyConfigPanelCtl.LoadKeyConfigList(false);
        // The player controller must exist before ApplyKeyConfig, which calls into it.
        player1Ctl = gameObject.AddComponent<PlayerControler>();
        ApplyKeyConfig();
        // One second after start-up, the error display is cleared of whatever the loading steps
        // reported.
        AddTask(1, new EventInfo((EventInfo e) =>
        {
            GameManager.instance.errorDisplay.ClearAll();
        }));
    }
    public void ApplyKeyConfig()
    {
        player1Ctl.ApplyKeyConfig(KeyConfigPanelCtl.Player1keyList);
    }
    /// <summary>
    /// 多语言包
    /// </summary>
    Dictionary<string, LanguagePack> languagePackDic = new Dictionary<string, LanguagePack>();
    /// <summary>
    /// 多语言包列表
    /// </summary>
    List<LanguagePack> languagePackList = new List<LanguagePack>();
    /// <summary>
    /// 加载多语言包
    /// </summary>
    public void LoadMultiLanguagePack()
    {
        Debug.Log("载入多语言包...");
        // Each subfolder is one language, named after the folder, and every .txt file in it goes
        // into its pack.
        string[] multiFolder = Directory.GetDirectories(Game.persistentDataPath + "/Save" + "/Multi Language Pack");
        for (int i = 0; i < multiFolder.Length; i++)
        {
            string name = GameHelp.GetDirectoryName(multiFolder[i]);
            string[] path = Directory.GetFiles(multiFolder[i], "*.txt");
            LanguagePack lgp = new LanguagePack(path);
            lgp.name = name;
            languagePackDic.Add(name, lgp);
            languagePackList.Add(lgp);
        }
        // The saved "Language" setting wins. Without one, the first folder found becomes the
        // language and is saved.
        object obj = Game.PSM("Game").Get("Language", false);
        if (obj != null)
        {
            SwapLanguagePack((string)obj);
        }
        else if (languagePackList.Count > 0)
        {
            languagePack = languagePackList[0];
            Game.PSM("Game").Set("Language", languagePack.name);
        }
    }

    /// <summary>
    /// 交换语言包
    /// </summary>
    /// <param name="language"></param>
    public void SwapLanguagePack(string language)
    {
        // TryGetValue writes straight to the static languagePack. An unknown name sets it to null,
        // and GetTips then returns empty strings.
        if (languagePackDic.TryGetValue(language, out languagePack))
        {
        }
    }
    /// <summary>
    /// 获取提示语
    /// </summary>
    public static string GetTips(string tip)
    {
        LGPackContentKVInfo kvInfo;
        // Returns an empty string when no pack is loaded, the pack has no System_Tips file, or the
        // key is missing.
        if (languagePack != null && languagePack.tipsInfo != null && languagePack.tipsInfo.kvInfoDic.TryGetValue(tip, out kvInfo))
        {
            return kvInfo.value;
        }
        return string.Empty;
    }
    public ShadyCtl shadyCtl
    {
        get;
        set;
    }
    public static string hostName
    {
        get;
        set;
    }

    void Awake()
    {
        hostName = Dns.GetHostName();
        // Hot-update assemblies and language packs are loaded first, before NetWorkBehavior loads
        // its assemblies and before any root or camera lookup.
        LoadHotUpdateDll();
        NetWorkBehavior.LoadAssembly();
        audioSourceArray = GetComponents<AudioSource>();
        // Index 0 is the incoming BGM source and index 1 the outgoing one.
        preAudioSource = audioSourceArray[0];
        lastAudioSource = audioSourceArray[1];
        errorDisplay = GetComponent<ErrorDisplay>();
        if (_uiRoot == null)
        {
            _uiRoot = transform.Find("UIRoot").transform;
        }
        objRoot = transform.Find("ObjRoot").transform;
        pingLabel = uiRoot.Find("Ping").GetComponent<Text>();

        if (_canvasScaler == null)
        {
            _canvasScaler = objRoot.GetComponent<CanvasScaler>();
        }
        if (_uiCamera == null)
        {
            _uiCamera = uiRoot.Find("Camera").GetComponent<Camera>();
        }
        if (_mainCamera == null)
        {
            _mainCamera = Camera.main;
        }

        shadyCtl = uiRoot.Find("Shady").GetComponent<ShadyCtl>();

        cameraLockCtl = _mainCamera.GetComponent<CameraLockCtl>();

        audioListener = _mainCamera.GetComponent<AudioListener>();

        localRate = Mathf.Abs(GameHelp.WorldToLocalPostion(objRoot.transform, Vector3.one).x / 1.0f);

        // _instance may already have been set by the instance getter during LoadHotUpdateDll
        // above. It is replaced only if still null.
        if (_instance == null)
        {
            _instance = this;
        }

        // Adds one UDP and two TCP communicator components to this object, assigned to client and
        // server.
        udpCommunicator = gameObject.AddComponent<UdpCommunicator>();
        client = gameObject.AddComponent<TcpCommunicator>();
        server = gameObject.AddComponent<TcpCommunicator>();
        Application.targetFrameRate = FPSLimit;

        // In the editor, resTestMode follows the _resTestMode inspector flag. Outside the editor
        // it is always true, so builds always take the staged resource load.
        if (resTestMode)
        {
            StartCoroutine(IELoadResource());
        }
        else
        {
            TitlePanelCtl.Create();
        }
    }
    /// <summary>
    /// Starts a bundle download for a path not requested before. A path already in assetsDic only
    /// counts as done in this pass.
    /// </summary>
    void LoadAssetBundle(string path, Dictionary<string, ResKeyInfo> infoDic, ResKeyInfo keyInfo, EventInfo allLoadedEventInfo, EventInfo eventInfo)
    {
        if (!assetsDic.ContainsKey(path))
        {
            // IELoadAssetBundle reads these four values back by index 0 to 3, so the callback must
            // arrive with an empty param list and this order must not change.
            eventInfo.objList.Add(path);
            eventInfo.objList.Add(infoDic);
            eventInfo.objList.Add(keyInfo);
            eventInfo.objList.Add(allLoadedEventInfo);
            assetsDic.Add(path, keyInfo);
            StartCoroutine(IELoadAssetBundle(eventInfo));
        }
        else
        {
            CheckResourcesLoaded(infoDic, keyInfo, allLoadedEventInfo);
        }

    }
    /// <summary>
    /// The path is appended last, so params given to the EventInfo constructor keep their indexes 0
    /// and 1.
    /// </summary>
    public static void LoadAssetFile(string path, EventInfo eventInfo)
    {
        eventInfo.objList.Add(path);
        instance.StartCoroutine(instance.IELoadAssetsFile(eventInfo));
    }
    IEnumerator IELoadAssetsFile(EventInfo eventInfo)
    {
        // Reads the path from the end of the list, where LoadAssetFile put it.
        string path = (string)eventInfo.objList[eventInfo.objList.Count - 1];
        WWW www = new WWW(path);
        yield return www;
        // Callbacks receive the WWW as invoke param 0 and its bytes as invoke param 1.
        eventInfo.Invoke(new object[] { www, www.bytes });
    }
    IEnumerator IELoadAssetBundle(EventInfo eventInfo)
    {
        string path = eventInfo.GetParams<string>(0);
        Dictionary<string, ResKeyInfo> infoDic = eventInfo.GetParams<Dictionary<string, ResKeyInfo>>(1);
        ResKeyInfo keyInfo = eventInfo.GetParams<ResKeyInfo>(2);
        EventInfo allLoadedEventInfo = eventInfo.GetParams<EventInfo>(3);

        WWW www = new WWW(path);
        yield return www;
        AssetBundle ab = www.assetBundle;
        UnityEngine.Object assetBundleObj = null;
        if (ab != null)
        {
            assetBundleObj = ab.mainAsset;
        }
        // The callback registers the main asset before the bundle is unloaded and before the pass
        // counts this file.
        eventInfo.Invoke(new object[] { www, ab, assetBundleObj });
        if (ab != null)
        {
            // Unload(false) releases the bundle but keeps the assets already loaded from it, so
            // the registered objects stay usable.
            www.assetBundle.Unload(false);
        }
        // Counted after the callback has run, so the pass callback never fires before the asset is
        // registered.
        CheckResourcesLoaded(infoDic, keyInfo, allLoadedEventInfo);

    }
    public void PlaySound(string name, string suffix, Vector3 position, float volume = 1, float picth = 1)
    {
        AudioCtl.Create(name, suffix, position, volume, picth);
    }
    public void SwapBgm(string name, string suffix = "mp3", float bgmTransitionSpeed = 1, bool toLastTime = true)
    {
        // The key is name and suffix joined without a separator: SwapBgm("A", "mp3") stores
        // "Amp3".
        string aimKey = name + suffix;  //目标键值
        // Asking for the BGM that is already current does nothing, so the crossfade is not
        // restarted.
        if (lastBgmAddr != string.Empty && lastBgmAddr == aimKey)
        {
            return;
        }
        AudioStateInfo lastAsi = null;     //上一个音频状态
        if (lastBgmAddr != string.Empty && !audioInfoDic.TryGetValue(lastBgmAddr, out lastAsi))
        {

        }
        AudioStateInfo curAsi = null;      //当前音频状态
        // The first request for a track starts it at 0. Later requests resume from the saved
        // position unless toLastTime is false.
        if (!audioInfoDic.TryGetValue(aimKey, out curAsi))
        {
            curAsi = new AudioStateInfo();
            curAsi.audioName = aimKey;
            curAsi.timer = 0;
            audioInfoDic[aimKey] = curAsi;
        }
        if (!toLastTime)
        {
            curAsi.timer = 0;
        }

        //交换BGM
        if (preAudioSource.clip != null)
        {
            // The current clip moves to lastAudioSource at its current time and keeps playing
            // while it fades out. Its position is saved for the next time it is requested.
            lastAudioSource.clip = preAudioSource.clip;
            lastAudioSource.time = preAudioSource.time;
            if (lastAsi != null)
            {
                lastAsi.timer = preAudioSource.time;
            }
            lastAudioSource.Play();
        }
        // An empty name fades the old track out into silence.
        if (name == string.Empty)
        {
            preAudioSource.clip = null;
        }
        else
        {
            preAudioSource.clip = Game.Bgm(name, suffix);
        }

        // The new track starts silent from its saved position, and UpdateBgmTransition raises its
        // volume.
        preAudioSource.volume = 0;
        preAudioSource.time = curAsi.timer;
        preAudioSource.Play();
        bgmTransitionState = true;
        this.bgmTransitionSpeed = bgmTransitionSpeed;
        lastBgmAddr = aimKey;
    }
    bool bgmTransitionState = false;
    float bgmTransitionSpeed;
    void UpdateBgmTransition()
    {
        if (bgmTransitionState)
        {
            // Once the new track reaches bgmRate, the old source is stopped and cleared, which
            // ends the crossfade.
            if (preAudioSource.volume >= bgmRate)
            {
                bgmTransitionState = false;
                lastAudioSource.clip = null;
                lastAudioSource.volume = 0;
                lastAudioSource.Stop();
            }
            else
            {
                // Volume rises by deltaTime × speed × 0.25 each frame. With bgmRate 1 and speed 1,
                // the fade takes four seconds.
                preAudioSource.volume += Time.deltaTime * bgmTransitionSpeed * 0.25f;
                if (preAudioSource.volume > bgmRate)
                {
                    preAudioSource.volume = bgmRate;
                }
                // The outgoing volume is always bgmRate minus the incoming volume, so the two
                // together stay at bgmRate.
                lastAudioSource.volume = bgmRate - preAudioSource.volume;
            }
        }
    }
    public MenuPanel menuPanel
    {
        get;
        set;
    }
    void Update()
    {
        // Shows the UDP send counter in kilobytes with two decimals: 2048 bytes shows "2.00kb".
        sendText.text = "SendBytes: " + (UdpCommunicator.sendByteCount / 1024.0).ToString("f2") + "kb";
        UpdateBgmTransition();
        RecoveryWorldTimeScale();
        NetDelegateEventManager.CheckExecuteEvent();
        // Each timer is renewed once per frame. Timers whose canUse is true are removed, and the
        // index steps back so the next entry is not skipped.
        for (int i = 0; i < cdTimerTaskList.Count; i++)
        {
            cdTimerTaskList[i].Renew();
            if (cdTimerTaskList[i].canUse)
            {
                cdTimerTaskList.RemoveAt(i);
                i--;
            }
        }

        // The menu key works only while a battle panel exists.
        if (BattlePanelCtl.lastBattlePanel != null)
        {
            PlayerControler controler = null;
            if (isStandaloneMode)
            {
                controler = player1Ctl;
            }
            else
            {
                // In networked mode the local player's controller is looked up by myPlayerID.
                controler = playerControlerList[myPlayerID];
            }
            // One key both opens the menu and resumes the game, depending on whether a menu panel
            // already exists.
            if (controler.KeyDownOnce(KeyEnum.Menu))
            {
                if (menuPanel == null)
                {
                    CallMenu();
                }
                else
                {
                    menuPanel.ResumeGame();
                }
            }
        }
    }

    public void CallMenu()
    {

        // The panel is created once and later only reactivated.
        if (menuPanel == null)
        {
            menuPanel = MenuPanel.Create(BattlePanelCtl.lastBattlePanel);
        }
        else
        {
            menuPanel.gameObject.SetActive(true);
        }
    }

    void OnDestroy()
    {
        // Destroying this object shuts the game down through Game.GameExit.
        Game.GameExit();
    }
}
