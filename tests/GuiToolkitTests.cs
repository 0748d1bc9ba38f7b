using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// P17: the PM GUI toolkit. No game screen uses it, so each test builds what its caller would: an orthographic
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
        plate.AddComponent<MeshRenderer>();
        return plate;
    }

    // A press at one screen point, moved in steps to another and released there.
    static void Drag(float x0, float y, float x1, int steps)
    {
        for (int i = 0; i <= steps; i++)
        {
            Input.SetMouse(new Vector3(x0 + (x1 - x0) * i / steps, y, 0), true);
            EngineLoop.Frame();
        }
        Input.SetMouse(new Vector3(x1, y, 0), false);
        EngineLoop.Frame();
    }

    // Slide list: a list manager hands its three pages to a horizontal page list; a flick moves one page and
    // reports the focus, a slow short drag springs back, and a drag past the end snaps to the last page.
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
        for (int i = 0; i < 3; i++) Plate("Page" + i, 40, 30).transform.SetParent(managerObject.transform, false);
        managerObject.AddComponent<ListManagerPMGUI>().list = list;
        var focus = new List<int>();
        list.FocusChange += focus.Add;
        listObject.SetActive(true);
        managerObject.SetActive(true);
        game.Run("wait 0.1");

        Assert.Equal(3, list.elements.Count);
        Assert.Equal(54f, list.elements[1].transform.localPosition.x, 3);
        Assert.Equal(new Vector2(40, 30), list.elements[0].Size);

        Drag(540, 960, 240, 5);
        game.Run("wait 1");
        Assert.Equal(-54f, list.parent.localPosition.x, 3);
        Assert.Equal(1, focus[focus.Count - 1]);

        Drag(540, 960, 440, 40);
        game.Run("wait 1");
        Assert.Equal(-54f, list.parent.localPosition.x, 3);

        Drag(700, 960, 40, 60);
        game.Run("wait 1");
        Assert.Equal(-108f, list.parent.localPosition.x, 3);
        Assert.Equal(2, list.CalculateCurrentElement() * -1);
    }
}
