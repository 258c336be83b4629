/*
 * Unit tests for small helpers that need no game scene: the FPS label driven by EngineLoop frames,
 * the ordered DictionaryList, EventInfo's two sets of arguments, and Polygon2D geometry covering
 * rotation, angles, and segment and polygon crossing. Only the FPS test touches the shared engine
 * loop, so it resets that loop before adding its objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using P = Polygon2D.Point;

public class BaseTests
{
    [Fact]
    public void FPSLabelShowsFramesPerSecond()
    {
        EngineLoop.Reset();
        var go = new GameObject("FPS");
        var text = go.AddComponent<Text>();
        go.AddComponent<FPSLabel>();
        // 120 frames of 1/60 s make two seconds at 60 frames per second, and the pattern accepts
        // any reading from 59 to 62.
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
        // Assigning to an existing key replaces its value in place, so "a" keeps index 0 and At(0)
        // then gives 10.
        d["a"] = 10;
        Assert.Equal(10, d["a"]);
        Assert.Equal(10, d.At(0));
        Assert.Equal("c", d.GetKey(2));
        Assert.Equal(new[] { 10, 2, 3 }, new List<int>(d).ToArray());
        // The list is enumerated a second time to check that another pass yields the same order.
        Assert.Equal(new[] { 10, 2, 3 }, new List<int>(d).ToArray());
        d.Remove("b");
        d.RemoveByValue(3);
        Assert.Equal(1, d.Count);
        Assert.False(d.ContainsKey("c"));
        // Adding a key that is already present throws ArgumentException and leaves Count at 1.
        Assert.Throws<System.ArgumentException>(() => d.Add("a", 5));
        Assert.Equal(1, d.Count);
    }

    [Fact]
    public void EventInfoHandsArgumentsToHandlers()
    {
        string seen = null;
        // GetParams reads the arguments given to the constructor ("own"), and GetInvokeParams
        // reads those passed to Invoke (7), so the handler stores "own7".
        var general = new EventInfo(new GeneralEvent(e => seen = e.GetParams<string>(0) + e.GetInvokeParams<int>(0)), "t", "own");
        Assert.Null(general.Invoke(7));
        Assert.Equal("own7", seen);
        Assert.Empty(general.invokeObjList);
        // A MixedEvent's Invoke returns the handler's result: 6 > 5 gives true and 4 > 5 gives
        // false.
        var mixed = new EventInfo(new MixedEvent(e => e.GetInvokeParams<int>(0) > e.GetParams<int>(0)), 5);
        Assert.Equal(true, mixed.Invoke(6));
        Assert.Equal(false, mixed.Invoke(4));
    }

    [Fact]
    public void Polygon2DRotatesAboutItsCenterInDegreesAndReadsAngles()
    {
        var bar = new Polygon2D(new P(0, 0), new P(4, 0), new P(4, 2), new P(0, 2));
        // The 4 by 2 bar turns 90 degrees about its center (2, 1) and then spans x from 1 to 3 and
        // y from -1 to 3, so the small triangle near (1.2, 2.8) overlaps it.
        bar.Rotation(90);
        Assert.True(new Polygon2D(new P(1.1f, 2.7f), new P(1.3f, 2.7f), new P(1.2f, 2.9f)).CheckCollision(bar));
        // (-1, 1) lies at 135 degrees, which is 3π/4 radians, and angle is in degrees, giving 225
        // for (-1, -1) rather than -135.
        Assert.Equal(3 * Polygon2D.PI / 4, new P(-1, 1).radian, 4);
        Assert.Equal(225, new P(-1, -1).angle, 3);
        // The angle at the origin between (1, -0.1) and (1, 0.1) is 2·atan(0.1), about 0.1993,
        // which is 0.2 to two places.
        Assert.Equal(0.2, new P(0, 0).RadianForPoint(new P(1, -0.1f), new P(1, 0.1f)), 2);
    }

    [Fact]
    public void Polygon2DSegmentsAndPolygonsMeetWhereTheyCross()
    {
        P p = new P();
        Assert.True(new Polygon2D.Line(new P(0, -1), new P(0, 1)).CheckCollision(new Polygon2D.Line(new P(-1, 0), new P(1, 0)), ref p));
        Assert.Equal(new P(0, 0), p);
        Assert.True(new Polygon2D.Line(new P(0, 2), new P(2, 0)).CheckCollision(new Polygon2D.Line(new P(0, 0), new P(2, 2)), ref p));
        Assert.Equal(new P(1, 1), p);
        // The lines y = -x - 2 and y = x - 4 cross at x = 1, y = -3.
        Assert.True(new Polygon2D.Line(new P(0, -2), new P(2, -4)).CheckCollision(new Polygon2D.Line(new P(0, -4), new P(2, -2)), ref p));
        Assert.Equal(new P(1, -3), p);
        // As a Ray, the line from (0,0) through (1,0) runs past x = 1 and so reaches the segment
        // at x = 3.
        Assert.True(new Polygon2D.Line(new P(0, 0), new P(1, 0), Polygon2D.Line.LineType.Ray).CheckCollision(new Polygon2D.Line(new P(3, -1), new P(3, 1)), ref p));

        // A triangle lying wholly inside the other, with no edges crossing, still counts as a
        // collision.
        Assert.True(new Polygon2D(new P(1, 1), new P(1, 1.5f), new P(1.5f, 1)).CheckCollision(new Polygon2D(new P(0, 0), new P(10, 0), new P(0, 10))));
        var big = new Polygon2D(new P(0, 0), new P(10, 0), new P(10, 10), new P(0, 10));
        Assert.True(big.CheckCollision(new Polygon2D(new P(4, 4), new P(6, 4), new P(5, 6))));
        var info = new Polygon2D.CollisionStateInfo();
        Assert.True(big.CheckCollision(new Polygon2D(new P(5, 5), new P(15, 5), new P(15, 15), new P(5, 15)), info));
        Assert.Equal(2, info.inrPointList.Count);
        Assert.Equal(new[] { new P(10, 10) }, info.conPointList);
        Assert.Equal(2, big.SplitPolygon().Count);
    }
}
