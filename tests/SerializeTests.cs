/*
 * Round-trips engine objects through the serialize layer's byte formats and checks the rebuilt
 * copies: meshes, materials, textures and sprite sheets, animation clips and their player, audio,
 * settings files, network messages and prefab info. Shaders, textures and sprites are registered
 * with SerializeHelp under resource keys before writing. Reading resolves the keys to the same
 * instances, which Assert.Same checks. Tests that drive the engine loop reset it first, and those
 * that play animations or load resources create a disabled GameManager through IdleGameManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using S.Net;
using S.Serialize;
using UnityEngine;
using Xunit;

public class SerializeTests
{
    // 4x2 RGBA PNG: the left 2x2 red, the right 2x2 blue.
    static readonly byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAYAAAB/qH1jAAAAFElEQVR42mP4z8DwH4Sh1H8GdAEABykP8SfadKYAAAAASUVORK5CYII=");

    // GameManager's Awake needs the whole scene and stops early; disabled, it only answers resTestMode and loads.
    static GameManager IdleGameManager()
    {
        EngineLoop.Reset();
        // Data and streaming paths point at a temp folder that no test here writes to.
        EngineLoop.SetPaths(Path.Combine(Path.GetTempPath(), "ser-no-data"), "", false);
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.enabled = false;
        return gm;
    }

    /// <summary>
    /// Each sprite is a 2x2 rect with a centered pivot; x 0 and x 2 pick the left and right halves
    /// of the 4x2 image.
    /// </summary>
    static SpriteMetaData Meta(string name, float x) => new SpriteMetaData { name = name, rect = new Rect(x, 0, 2, 2), pivot = new Vector2(0.5f, 0.5f) };

    [Fact]
    public void MeshRoundTripsThroughBytes()
    {
        var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, uv = new[] { Vector2.zero, Vector2.up, Vector2.right } };
        mesh.triangles = new[] { 0, 1, 2 };
        // Only bone index and weight fields 0 and 1 are set, so the comparison reduces each
        // BoneWeight to those four values.
        mesh.boneWeights = new[] { new BoneWeight { boneIndex0 = 1, weight0 = 0.25f }, new BoneWeight { weight0 = 1 }, new BoneWeight { boneIndex1 = 2, weight1 = 0.5f } };
        mesh.bounds = new Bounds(new Vector3(1, 2, 3), new Vector3(4, 5, 6));
        var back = new SerializeMeshInfo(new SerializeMeshInfo(mesh).GetBytes()).NewMesh();
        Assert.Equal(mesh.vertices, back.vertices);
        Assert.Equal(mesh.triangles, back.triangles);
        Assert.Equal(mesh.uv, back.uv);
        Assert.Equal(mesh.boneWeights.Select(b => (b.boneIndex0, b.boneIndex1, b.weight0, b.weight1)), back.boneWeights.Select(b => (b.boneIndex0, b.boneIndex1, b.weight0, b.weight1)));
        Assert.Equal(mesh.bounds, back.bounds);
    }

    [Fact]
    public void MaterialRoundTripsWithRegisteredShaderAndTextures()
    {
        // The shader is registered under its type name plus shader name, and the textures under
        // resource paths. The copy must come back holding these same instances, not new ones.
        SerializeHelp.AddResObjForKey("UnityEngine.Shader/Test/Unlit", Shader.Find("Test/Unlit"));
        Texture2D main = new Texture2D(1, 1), back = new Texture2D(1, 1);
        SerializeHelp.AddResObj("LocalResources/Sprite/Main.tex", main);
        SerializeHelp.AddResObj("LocalResources/Sprite/Back.tex", back);
        var mat = new Material(Shader.Find("Test/Unlit")) { renderQueue = 3100, name = "M" };
        mat.SetTexture("_MainTex", main);
        mat.SetTextureOffset("_MainTex", new Vector2(0.5f, 0));
        mat.SetTexture("_BackTex", back);
        mat.SetColor("_TintColor", Color.red);
        mat.SetFloat("_Alpha", 0.25f);
        var copy = new SerializeMaterialInfo(new SerializeMaterialInfo(mat).GetBytes()).NewMaterial();
        Assert.Equal(("Test/Unlit", 3100, "M"), (copy.shader.name, copy.renderQueue, copy.name));
        Assert.Same(main, copy.GetTexture("_MainTex"));
        Assert.Equal(new Vector2(0.5f, 0), copy.GetTextureOffset("_MainTex"));
        Assert.Same(back, copy.GetTexture("_BackTex"));
        Assert.Equal(Color.red, copy.GetColor("_TintColor"));
        Assert.Equal(0.25f, copy.GetFloat("_Alpha"));
    }

    [Fact]
    public void TextureSheetGivesImageSpritesAndCrops()
    {
        // sprite marks the texture as a sprite sheet at 100 pixels per unit; the info goes to
        // bytes and back before use, so the sheet entries must survive the round trip.
        var info = new SerializeTextureInfo { data = png, sprite = true, spritePixelsPerUnit = 100 };
        info.spritesheet.Add(Meta("L", 0));
        info.spritesheet.Add(Meta("R", 2));
        info = new SerializeTextureInfo(info.GetBytes());
        var tex = info.NewTexture2D();
        Assert.Equal((4, 2), (tex.width, tex.height));
        var sprites = info.GetAllSprite(tex);
        Assert.Equal(new[] { "L", "R" }, sprites.Select(s => s.name));
        // The second sprite keeps its rect starting at x 2, and cropping it yields the right half,
        // all blue.
        Assert.Equal(new Rect(2, 0, 2, 2), sprites[1].rect);
        var crop = info.GetMetaDataTexture(tex, info.spritesheet[1]);
        Assert.All(crop.GetPixels(0, 0, 2, 2), c => Assert.Equal(new Color(0, 0, 1, 1), c));
    }

    [Fact]
    public void AnimationClipPlaysAlongItsCurvesAndFiresItsEventOnce()
    {
        var clip = new SerializeAnimationClipInfo { name = "move", length = 2, frameRate = 30 };
        clip.pathNameList.Add("Body");
        // Both keys have tangent 2, equal to the slope between them, so the curve is the straight
        // line x = 2t from (0, 0) to (2, 4).
        clip.curves.Add(new SerializeAnimationCurveInfo(new AnimationCurve(new Keyframe(0, 0, 2, 2), new Keyframe(2, 4, 2, 2)), 0, null, ((int)TransformType.PositionX).ToString()));
        clip.events.Add(new SerializeAnimationEventInfo { stringParameter = "event hit", time = 0.75f });
        var sprites = new SerializeAnimationCurveInfo { sptMode = true, type = typeof(SpriteRenderer), property = "m_Sprite" };
        // The sprite curve switches from ser-a at 0 s to ser-b at 0.5 s; the names match the .spt
        // paths registered below, which are in place before the clip is read back.
        sprites.keys.Add(new SerializeKeyframeInfo("ser-a", 0));
        sprites.keys.Add(new SerializeKeyframeInfo("ser-b", 0.5f));
        clip.curves.Add(sprites);
        Sprite a = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), b = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        SerializeHelp.AddResObj("LocalResources/Sprite/ser-a.spt", a);
        SerializeHelp.AddResObj("LocalResources/Sprite/ser-b.spt", b);
        clip = SerializeHelp.ReadObjectData<SerializeAnimationClipInfo>(clip.GetBytes(), SerializeHelp.FindType.FirstResourceQuote);

        IdleGameManager();
        var go = new GameObject("Chara");
        var body = new GameObject("Body").transform;
        body.SetParent(go.transform);
        var renderer = body.gameObject.AddComponent<SpriteRenderer>();
        var player = go.AddComponent<SerializeAnimationPlayer>();
        player.orgAniClipList.Add(clip);
        // The first frame starts the player, which applies the clip's first keys and shows sprite
        // a.
        EngineLoop.RunFrame(0.02f);
        Assert.Same(a, renderer.sprite);
        // Frame 15 at 30 frames per second is 0.5 s, where x = 2 × 0.5 = 1 and the ser-b key has
        // been reached.
        player.PlayWithFrame("move", 15);
        Assert.Equal(1f, body.localPosition.x, 3);
        Assert.Same(b, renderer.sprite);
        int hits = 0;
        // The clip's event at 0.75 s is passed once on the way to 0.9 s, so the handler fires
        // once. x is checked between 1.7 and 1.8, just under 2 × 0.9, which leaves room for the
        // frame steps.
        player.AddEvent(new EventInfo(new GeneralEvent(e => hits++), "hit"));
        while (player.playTimer < 0.9f) EngineLoop.RunFrame(0.02f);
        Assert.InRange(body.localPosition.x, 1.7f, 1.8f);
        Assert.Equal(1, hits);
    }

    [Fact]
    public void AudioClipComesBackWithinOneQuantisationStep()
    {
        // 200 mono samples at 8000 Hz make a 0.025 s clip; sin(0.1 i) for i up to 199 spans about
        // -1 to 1.
        var clip = AudioClip.Create("a", 200, 1, 8000, false);
        var data = Enumerable.Range(0, 200).Select(i => (float)Math.Sin(i * 0.1)).ToArray();
        clip.SetData(data, 0);
        var back = new SerializeAudioClipInfo(new SerializeAudioClipInfo(clip).GetBytes()).NewAudioClip();
        Assert.Equal((clip.length, 1, 8000), (back.length, back.channels, back.frequency));
        var got = new float[200];
        back.GetData(got, 0);
        // step is the span split into 254 intervals, about 2 / 254 ≈ 0.0079 here. Each read-back
        // sample may sit below its original by up to one step and above it only by 1e-5.
        float step = (data.Max() - data.Min()) / 254;
        Assert.All(data.Zip(got), p => Assert.InRange(p.First - p.Second, -1e-5f, step));
    }

    [Fact]
    public void SettingsAreSavedAndReadBackFromTheFile()
    {
        // A folder named by a new GUID keeps settings from earlier runs out of the read.
        var dir = Path.Combine(Path.GetTempPath(), "ser-settings-" + Guid.NewGuid().ToString("N"));
        EngineLoop.SetPaths(dir, dir, false);
        var keys = new List<KeyConfigPanelCtl.KeyInfo> { new KeyConfigPanelCtl.KeyInfo("Jump", KeyCode.N) };
        Game.PSM("Game").Set("Language", "English");
        Game.PSM("Game").Set("Sound", true);
        Game.PSM("Game").Set("Player1_KeyConfig", keys);
        Game.PSM("Game").Save();
        // A separate PrefsSaveManager for the same name has to get the values from the saved file.
        var read = new PrefsSaveManager("Game");
        Assert.Equal("English", read.Get<string>("Language"));
        Assert.True(read.Get<bool>("Sound"));
        Assert.Equal(keys, read.Get<List<KeyConfigPanelCtl.KeyInfo>>("Player1_KeyConfig"));
    }

    [Fact]
    public void PublicObjectMsgCrossesAFrameWithItsArgumentTypes()
    {
        var msg = new PublicObjectMsg(7, "hi", new byte[] { 1, 2, 3 }, new RecallMsg("t", "m"));
        // GetMsgByteArray frames the message with recallID 99 and msgID 7, and splitting the
        // buffer gives both numbers back with the pack.
        var pack = new ByteBuffer(SocketHelp.GetMsgByteArray(99, 7, msg)).SplitAllBuffer(true);
        Assert.Equal((99L, 7), (pack.recallID, pack.msgID));
        var back = pack.ToObject<PublicObjectMsg>();
        Assert.Equal(7, back.msgID);
        Assert.Equal("hi", back.GetInvokeParams<string>(0));
        Assert.Equal(new byte[] { 1, 2, 3 }, back.GetInvokeParams<byte[]>(1));
        Assert.Equal(("t", "m"), (back.GetInvokeParams<RecallMsg>(2).title, back.GetInvokeParams<RecallMsg>(2).main));
        // Writing the read message again must give the same bytes as the original.
        Assert.Equal(pack.obj.GetBytes(), msg.GetBytes());
    }

    [Fact]
    public void FormatKeepsNullsBoxedValuesTypesAndReadsInOrder()
    {
        var info = new PrefabResInfo();
        info.AddTempObject(3);
        info.AddTempObject(null);
        info.AddKeyInfo(new PrefabResInfo.PrefabValueInfo(null, typeof(KeyConfigPanelCtl.KeyInfo)));
        info.AddKeyInfo(new PrefabResInfo.PrefabValueInfo());
        // The entry with a type but a null path comes back with an empty path, while the
        // all-default entry keeps both its type and path null.
        var back = new PrefabResInfo(info.GetBytes());
        Assert.Equal(3, back.GetNextTempObject<int>());
        Assert.Null(back.resKeyTempList[1]);
        Assert.Equal(typeof(KeyConfigPanelCtl.KeyInfo), back.infoList[0].type);
        Assert.Equal(string.Empty, back.infoList[0].resPath);
        Assert.Null(back.infoList[1].type);
        Assert.Null(back.infoList[1].resPath);

        // Messages read one after another from one list; a cut-off message throws.
        var list = new List<byte>(new RecallMsg("a", "b").GetBytes());
        list.AddRange(new BufferMsgBase(5, default(EUM)).GetBytes());
        var first = new RecallMsg();
        first.GetValue(list);
        var second = SerializeHelp.ReadObjectData<BufferMsgBase>(list.ToArray(), SerializeHelp.FindType.Nomal);
        Assert.Equal(("a", "b", 5L), (first.title, first.main, second.timeStamp));
        // [..^1] drops the last byte, leaving the message one byte short.
        Assert.Throws<EndOfStreamException>(() => new RecallMsg(new RecallMsg("abc").GetBytes()[..^1]));
    }

    [Fact]
    public void VersionFileListsPathsAndAPassWithoutMatchesFinishes()
    {
        // The first line is the version; the blank line is skipped, and both \r\n and \n end
        // lines.
        var info = new ResourcesVersionInfo(System.Text.Encoding.UTF8.GetBytes("1.0.2\r\nRes/LocalResources/Fbx/A.fbx\r\n\r\nRes/LocalResources/Material/B.mat\n"));
        Assert.Equal("1.0.2", info.version);
        Assert.Equal(new[] { "Res/LocalResources/Fbx/A.fbx", "Res/LocalResources/Material/B.mat" }, info.keyList.Select(k => k.path));
        Assert.All(info.keyList, k => Assert.Equal(ResType.StreamRes, k.resType));
        bool done = false;
        // Neither path has a suffix from the filter .prefab .info, so nothing is loaded and the
        // finish event runs before LoadAimResources returns; that is why done is checked with no
        // frames run.
        IdleGameManager().LoadAimResources(info.keyList, new EventInfo(new GeneralEvent(e => done = true)), ".prefab .info");
        Assert.True(done);
    }

    [Fact]
    public void PackedSpritesStayInAtlasesNoLargerThanMaxSize()
    {
        var tex = new SerializeTextureInfo { data = png }.NewTexture2D();
        var infos = new[] { Meta("L", 0), Meta("R", 2) }.Select(m => new TextureInfo("Pack/" + m.name + ".spt", new SerializeTextureInfo().GetMetaDataTexture(tex, m), 100, m)).ToList();
        // With a maximum atlas size of 3, two 2x2 sprites cannot share one atlas, so each gets its
        // own texture; the packed sprites are registered under their .spt paths.
        SpritePackManager.PackAllTextures(infos, 3);
        var right = SerializeHelp.GetResObject("Pack/R.spt", typeof(Sprite).FullName) as Sprite;
        Assert.Equal("R", right.name);
        Assert.NotSame(infos[0].spt.texture, right.texture);
        Assert.All(infos, i => Assert.True(i.spt.texture.width <= 3 && i.spt.texture.height <= 3));
        // The right sprite's rect inside its atlas must still cover the blue pixels.
        Assert.All(right.texture.GetPixels((int)right.rect.x, (int)right.rect.y, 2, 2), c => Assert.Equal(new Color(0, 0, 1, 1), c));
    }

    [Fact]
    public void EventTriggerCallsButtonHandlersOnTheirOwnTarget()
    {
        EngineLoop.Reset();
        var go = new GameObject("Button0");
        var btn = go.AddComponent<UnityEngine.UI.Button>();
        var set = go.AddComponent<SerializeEventTrigger>();
        int clicks = 0;
        // The handler is added before the first frame runs; clicking afterwards must reach it
        // through the Button on the same object.
        set.AddEvent(set, (SET.ButtonEvent)(() => clicks++));
        EngineLoop.RunFrame(0.02f);
        btn.onClick.Invoke();
        Assert.Equal(1, clicks);
    }
    static SerializeAnimationClipInfo MoveClip(string name, float length)
    {
        var clip = new SerializeAnimationClipInfo { name = name, length = length, frameRate = 30 };
        clip.pathNameList.Add("Body");
        // Both tangents equal the slope, so x = 2t over the whole clip, ending at 2 × length.
        clip.curves.Add(new SerializeAnimationCurveInfo(new AnimationCurve(new Keyframe(0, 0, 2, 2), new Keyframe(length, 2 * length, 2, 2)), 0, null, ((int)TransformType.PositionX).ToString()));
        return clip;
    }

    [Fact]
    public void PlayerStartsAFrameAndTheEndTagAtTheirTime()
    {
        IdleGameManager();
        var go = new GameObject("Chara");
        new GameObject("Body").transform.SetParent(go.transform);
        var player = go.AddComponent<SerializeAnimationPlayer>();
        player.orgAniClipList.Add(MoveClip("blink", 0.5f));
        player.orgAniClipList.Add(MoveClip("move", 2));
        EngineLoop.RunFrame(0.02f);
        // Frame 45 at 30 frames per second puts the timer at 1.5 s.
        player.PlayWithFrame("move", 45);
        Assert.Equal(1.5f, player.playTimer, 3);
        player.Play("blink");
        // After the switch to blink, asking for move at its end tag must set the timer to move's
        // full 2 s length.
        player.PlayAniWithTag("move", "end");
        Assert.Equal(2f, player.playTimer, 3);
    }

    [Fact]
    public void BuiltClipKeepsItsEvents()
    {
        var info = MoveClip("move", 1);
        info.events.Add(new SerializeAnimationEventInfo { stringParameter = "event hit", time = 0.5f });
        var events = info.NewAnimationClip().events;
        Assert.Equal(("event hit", 0.5f), (events[0].stringParameter, events[0].time));
    }

    [Fact]
    public void CurvesDriveAPropertyAColliderFlagAndAnImageSprite()
    {
        EngineLoop.Reset();
        var root = new GameObject("Root");
        var part = new GameObject("Part");
        part.transform.SetParent(root.transform);
        var audio = part.AddComponent<AudioSource>();
        var box = part.AddComponent<BoxCollider>();
        var image = part.AddComponent<UnityEngine.UI.Image>();
        // A bind finds the component of the given type at the path under root and sets the named
        // property; GetValue returns the value boxed as a float.
        var volume = new SerializeRealTimeAnimationCurveBind(root, typeof(AudioSource), "Part", "volume");
        volume.SetValue(0.25f);
        Assert.Equal((0.25f, (object)0.25f), (audio.volume, volume.GetValue()));
        // m_Enabled takes a float, and 0 turns the collider off.
        new SerializeRealTimeAnimationCurveBind(root, typeof(BoxCollider), "Part", "m_Enabled").SetValue(0f);
        Assert.False(box.enabled);
        var spt = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        new SerializeRealTimeAnimationCurveBind(root, typeof(UnityEngine.UI.Image), "Part", "m_Sprite").SetValue(spt);
        Assert.Same(spt, image.sprite);
    }

    [Fact]
    public void ButtonKeepsItsSpriteStateWithUnsetSpritesThroughBytes()
    {
        EngineLoop.Reset();
        var pressed = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        SerializeHelp.AddResObj("LocalResources/Sprite/ser-pressed.spt", pressed);
        var button = new GameObject("A").AddComponent<UnityEngine.UI.Button>();
        button.spriteState = new UnityEngine.UI.SpriteState { pressedSprite = pressed };
        var copy = new GameObject("B").AddComponent<UnityEngine.UI.Button>();
        // Only the pressed sprite is set; the unset disabled sprite must come back null rather
        // than some other sprite.
        new SerializeUIButtonInfo(new List<byte>(new SerializeUIButtonInfo(button).GetBytes())).ReadValue(copy);
        Assert.Same(pressed, copy.spriteState.pressedSprite);
        Assert.Null(copy.spriteState.disabledSprite);
    }

    [Fact]
    public void EventTriggerPassesAToggleValueToItsHandlers()
    {
        EngineLoop.Reset();
        var go = new GameObject("Toggle0");
        var toggle = go.AddComponent<UnityEngine.UI.Toggle>();
        var set = go.AddComponent<SerializeEventTrigger>();
        bool on = false;
        set.AddEvent(set, (Action<bool>)(v => on = v));
        EngineLoop.RunFrame(0.02f);
        toggle.onValueChanged.Invoke(true);
        Assert.True(on);
    }

    [Fact]
    public void EmitterKeepsItsParticlesVelocityThroughBytes()
    {
        EngineLoop.Reset();
        var epe = new GameObject("A").AddComponent<EllipsoidParticleEmitter>();
        epe.particles = new[] { new Particle { position = Vector3.one, velocity = new Vector3(0, 2, 0) } };
        var back = new GameObject("B").AddComponent<EllipsoidParticleEmitter>();
        new SerializeEllipsoidParticleEmitterInfo(new List<byte>(new SerializeEllipsoidParticleEmitterInfo(epe).GetBytes())).ReadValue(back);
        Assert.Equal(new Vector3(0, 2, 0), back.particles[0].velocity);
    }

    [Fact]
    public void ParticlesFollowTheirScaleCurveAndReleaseTheirMesh()
    {
        EngineLoop.Reset();
        var sps = SerializeParticleSystem.Create(new GameObject("Sparks"));
        sps.count = 1;
        sps.launch = false;
        // A lifetime of 0.2 s is 10 frames of 0.02 s, and the flat 0.5 curve gives scale 0.5
        // throughout.
        sps.minLifeTime = sps.maxLifeTime = 0.2f;
        sps.scaleCurve = new AnimationCurve(new Keyframe(0, 0.5f, 0, 0), new Keyframe(1, 0.5f, 0, 0));
        EngineLoop.RunFrame(0.02f);
        var p = sps.particleList[0];
        for (int i = 0; i < 5; i++) EngineLoop.RunFrame(0.02f);
        Assert.Equal(0.5f, p.scale.x, 3);
        // Up to 10 more frames outlast the lifetime; the dead particle leaves the list and its
        // mesh is destroyed, which Unity's == reports as null.
        for (int i = 0; i < 10 && sps.particleList.Count > 0; i++) EngineLoop.RunFrame(0.02f);
        Assert.Empty(sps.particleList);
        Assert.True(p.mesh == null);
    }
}
