using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BaseTests
{
    [Fact]
    public void FPSLabelShowsFramesPerSecond()
    {
        EngineLoop.Reset();
        var go = new GameObject("FPS");
        var text = go.AddComponent<Text>();
        go.AddComponent<FPSLabel>();
        for (int i = 0; i < 120; i++) EngineLoop.RunFrame(1 / 60f);
        Assert.Matches(@"^FPS:(59|60|61|62)$", text.text);
    }

    [Fact]
    public void DictionaryListKeepsDictionaryAndOrderMatched()
    {
        var d = new DictionaryList<string, int>();
        d.Add("a", 1);
        d.Add("b", 2);
        d["c"] = 3;
        d["a"] = 10;
        Assert.Equal(10, d["a"]);
        Assert.Equal(10, d.At(0));
        Assert.Equal("c", d.GetKey(2));
        Assert.Equal(new[] { 10, 2, 3 }, new List<int>(d).ToArray());
        Assert.Equal(new[] { 10, 2, 3 }, new List<int>(d).ToArray());
        d.Remove("b");
        d.RemoveByValue(3);
        Assert.Equal(1, d.Count);
        Assert.False(d.ContainsKey("c"));
        Assert.Throws<System.ArgumentException>(() => d.Add("a", 5));
        Assert.Equal(1, d.Count);
    }

    [Fact]
    public void EventInfoHandsArgumentsToHandlers()
    {
        string seen = null;
        var general = new EventInfo(new GeneralEvent(e => seen = e.GetParams<string>(0) + e.GetInvokeParams<int>(0)), "t", "own");
        Assert.Null(general.Invoke(7));
        Assert.Equal("own7", seen);
        Assert.Empty(general.invokeObjList);
        var mixed = new EventInfo(new MixedEvent(e => e.GetInvokeParams<int>(0) > e.GetParams<int>(0)), 5);
        Assert.Equal(true, mixed.Invoke(6));
        Assert.Equal(false, mixed.Invoke(4));
    }
}
