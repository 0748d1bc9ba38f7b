using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The PM GUI toolkit. No game screen uses it, so each test builds what its caller would: an orthographic
// GUI camera (10 px a unit) with the PMGUI drag source, and the toolkit's objects in front of it.
public class GuiToolkitTests
{
    readonly PlayerSession game = new PlayerSession();
    readonly Camera cam;

    public GuiToolkitTests()
    {
        game.Run("wait 1");
        var camObject = new GameObject("GuiCamera");
        camObject.transform.position = new Vector3(0, 500, -10);
        cam = camObject.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 96;
        new GameObject("DragObserver").AddComponent<DragObserverPMGUI>().Cam = cam;
    }

    // A flat mesh of w x h units, as a PMGUI element draws.
    static GameObject Plate(string name, float w, float h)
    {
        var plate = new GameObject(name);
        plate.AddComponent<MeshFilter>().sharedMesh = UtilPMGUI.PrepareMesh(w * 10, h * 10);
        plate.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
        return plate;
    }

    // Slide list: a list manager hands its three pages to a horizontal page list; a flick moves one page and
    // reports the focus, a slow short drag springs back, a drag past the end snaps to the last page, and a drag that
    // starts outside the visible area is blocked.
    [Fact]
    public void TheSlideListPagesWithAFlickAndSnapsBack()
    {
        var listObject = new GameObject("SlideList");
        listObject.SetActive(false);
        listObject.transform.SetParent(cam.transform, false);
        listObject.transform.localPosition = new Vector3(0, 0, 10);
        var list = listObject.AddComponent<SlideListPMGUI>();
        list.visibleArea = new Vector2(54, 40);
        list.direction = DirectionPMGUI.Forward;
        var managerObject = new GameObject("Pages");
        managerObject.SetActive(false);
        var pages = new List<GameObject>();
        for (int i = 0; i < 3; i++) pages.Add(Plate("Page" + i, 40, 30));
        foreach (GameObject page in pages) page.transform.SetParent(managerObject.transform, false);
        managerObject.AddComponent<ListManagerPMGUI>().list = list;
        var focus = new List<int>();
        list.FocusChange += focus.Add;
        listObject.SetActive(true);
        managerObject.SetActive(true);
        var clipping = listObject.AddComponent<ListClippingPMGUI>();
        clipping.list = list;
        clipping.elementMaterials = new[] { pages[0].GetComponent<Renderer>().material };
        game.Run("wait 0.1");

        Assert.Equal(3, list.elements.Count);
        Assert.True(clipping.elementMaterials[0].HasProperty("_ClipRect"));
        Assert.Equal(54f, list.elements[1].transform.localPosition.x, 3);
        Assert.Equal(new Vector2(40, 30), list.elements[0].Size);

        game.Run("swipe 1000 960 40 960", "wait 1");
        Assert.Equal(0f, list.parent.localPosition.x, 3);

        game.Run("swipe 540 960 240 960", "wait 1");
        Assert.Equal(-54f, list.parent.localPosition.x, 3);
        Assert.Equal(1, focus[focus.Count - 1]);

        game.Run("swipe 540 960 520 960", "wait 1");
        Assert.Equal(-54f, list.parent.localPosition.x, 3);

        game.Run("swipe 800 960 40 960", "wait 1");
        Assert.Equal(-108f, list.parent.localPosition.x, 3);
        Assert.Equal(2, focus[focus.Count - 1]);
    }

    // Grid: cells of 4 x 3 with a margin of 1 in a 20 x 10 grid make 4 x 2 slots filled row by row from the top left;
    // an element's bounds, not its pivot, are centred on its slot, and a full grid takes no more.
    [Fact]
    public void TheGridFillsItsSlotsRowByRowAndCentresEachElementsBounds()
    {
        var grid = new GameObject("Grid").AddComponent<GridPMGUI>();
        grid.transform.position = new Vector3(0, 500, 0);
        grid.elementMargin = new Vector2(1, 1);
        grid.GridCellSize = new Bounds(Vector3.zero, new Vector3(4, 3, 0));
        grid.Size = new Vector2(20, 10);
        Assert.Equal(8, grid.GridCapacity);
        var cells = new List<GameObject>();
        for (int i = 0; i < 9; i++)
        {
            var cell = new GameObject("Cell" + i);
            Plate("Art", 4, 3).transform.SetParent(cell.transform, false);
            cell.transform.GetChild(0).localPosition = new Vector3(1, 0, 0);
            cell.AddComponent<BoundsObjectPMGUI>();
            grid.AddElement(cell);
            cells.Add(cell);
        }
        game.Run("wait 0.1");
        Assert.Equal(8, grid.Elements.Count);
        Assert.Equal(new Vector3(-8.5f, 502.5f, -0.1f), cells[0].transform.position);
        Assert.Equal(new Vector3(1.5f, 497.5f, -0.1f), cells[6].transform.position);
        Assert.Null(cells[8].transform.parent);
    }

    // Tweens and screen placement: a 20 x 10 panel in front of the GUI camera slides in from just above the top
    // edge while growing from half size, finishes once, and plays back out to the same place off screen.
    [Fact]
    public void APanelTweensInFromTheScreenEdgeAndBackOut()
    {
        var panel = Plate("Panel", 20, 10);
        panel.SetActive(false);
        panel.transform.SetParent(cam.transform, false);
        panel.transform.localPosition = new Vector3(0, 0, 10);
        var bounds = panel.AddComponent<BoundsObjectPMGUI>();
        var tween = panel.AddComponent<GameObjectAnimationPMGUI>();
        tween.boundsObject = bounds;
        tween.animationData = new AnimationDataPMGUI[3];
        for (int i = 0; i < 3; i++) tween.animationData[i] = new AnimationDataPMGUI { animationType = (AnimationDataPMGUI.AnimationType)i };
        var move = tween.animationData[0];
        move.isUsed = true;
        move.positionFromType = AnimationDataPMGUI.PositionType.ScreenEdgeOutside;
        move.positionFromEdge = PlacementManagerPMGUI.ScreenEdgePosition.Top;
        move.edgeMarginFrom = new Vector2(0, 1);
        move.positionToType = AnimationDataPMGUI.PositionType.CurrentPosition;
        var scale = tween.animationData[1];
        scale.isUsed = true;
        scale.scaleFrom = new Vector3(0.5f, 0.5f, 1);
        scale.scaleToType = AnimationDataPMGUI.ScaleType.CurrentScale;
        panel.SetActive(true);
        int finished = 0;
        tween.AnimationFinished += t => finished++;

        tween.Play();
        game.Run("wait 0.1");
        Assert.True(tween.IsPlaying);
        Assert.InRange(panel.transform.localPosition.y, 1f, 50f);
        Assert.InRange(panel.transform.localScale.x, 0.6f, 0.99f);
        game.Run("wait 0.6");
        Assert.Equal(1, finished);
        Assert.Equal(new Vector3(0, 0, 10), panel.transform.localPosition);
        Assert.Equal(Vector3.one, panel.transform.localScale);

        tween.PlayReverse();
        game.Run("wait 0.7");
        Assert.Equal(2, finished);
        Assert.Equal(new Vector3(0, 96 + 5 + 1, 10), panel.transform.localPosition);
        Assert.Equal(new Vector3(0.5f, 0.5f, 1), panel.transform.localScale);
    }

    // Screen placement: the extension puts an object at a screen anchor less a margin in pixels, and the placement
    // manager puts a 20 x 10 box inside a screen corner less its margin, as the GUI camera sees them.
    [Fact]
    public void ObjectsArePlacedAtScreenAnchorsAndCorners()
    {
        var badge = new GameObject("Badge");
        badge.ScreenPlacement(ScreenPosition.UpperRight, new Vector2(50, 50), cam);
        Assert.Equal(new Vector3(49, 591, 0), badge.transform.position);
        Assert.True(Vector3.Distance(new Vector3(1030, 1870, 10), cam.WorldToScreenPoint(badge.transform.position)) < 0.01f);

        var box = Plate("Box", 20, 10);
        PlacementManagerPMGUI.Instance.SetScreenEdgePosition(PlacementManagerPMGUI.ScreenEdgePosition.BottomLeft,
            box.transform, box.GetComponent<Renderer>().bounds, new Vector2(1, 2), false);
        Assert.Equal(new Vector3(-54 + 10 + 1, 500 - 96 + 5 + 2, 0), box.transform.position);
    }

    // Touch area: the FPS counter's box, switched on by the remote config at the top left, starts its figures over
    // when a finger lifts inside it, and not when one lifts outside.
    [Fact]
    public void ATapOnTheFpsBoxStartsItsFiguresOver()
    {
        PluginManager.RefreshConfig(new Dictionary<string, string> { { "PM_SHOW_FPS", "TRUE" }, { "PM_FPS_POS", "TLEFT" } });
        string seen = game.Run("wait 1", "look");
        Assert.Contains("FPS 60.0", seen);
        seen = game.Run("tap 540 960", "look");
        Assert.Contains("FPS 60.0", seen);
        seen = game.Run("tap 50 1880", "look");
        Assert.DoesNotContain("FPS 60.0", seen);
        seen = game.Run("wait 0.6", "look");
        Assert.Contains("FPS 60.0", seen);
    }

    // Leftovers of the debug tools. DebugExpectInput, as a debug object of the gameplay scene would hold it, flashes its indicator
    // for a tenth of a second on each beat the level expects a tap.
    [Fact]
    public void TheExpectInputIndicatorFlashesOnTheBeatsThatWantATap()
    {
        var indicator = new GameObject("ExpectInputIndicator");
        var debug = new GameObject("DebugExpectInput");
        debug.SetActive(false);
        debug.AddComponent<DebugExpectInput>().indicatorObj = indicator;
        debug.SetActive(true);
        game.Run("wait 0.1");
        Assert.False(indicator.activeSelf);
        int flashes = 0, frames = 0;
        bool was = false;
        game.Run("tap");
        for (int i = 0; i < 4 * 60; i++)
        {
            EngineLoop.Frame();
            if (indicator.activeSelf) frames++;
            if (indicator.activeSelf && !was) flashes++;
            was = indicator.activeSelf;
        }
        Assert.InRange(flashes, 1, 4 * 60 / 7);
        Assert.InRange(frames, flashes * 6, flashes * 7);
    }

    // TimeMesurement logs the time since start and the time since its last call, at the logger's finest level.
    [Fact]
    public void TimeMesurementLogsTheTimeSinceStartAndSinceItsLastCall()
    {
        PM.Utils.PMLogger.LogLevel = PM.Utils.PMLogLevel.VERYLOW;
        try
        {
            TimeMesurement.Log("menu");
            game.Run("wait 1.5");
            TimeMesurement.Log("level");
            Assert.Matches(@"TIME :: 0:0:\d+(\.\d+)? \| level", game.Output);
            var period = System.Text.RegularExpressions.Regex.Match(game.Output, @"PERIOD TIME :: ([\d.]+) \| level");
            Assert.Equal(1.5, double.Parse(period.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 3);
        }
        finally
        {
            PM.Utils.PMLogger.LogLevel = PM.Utils.PMLogLevel.NORMAL;
        }
    }
}
