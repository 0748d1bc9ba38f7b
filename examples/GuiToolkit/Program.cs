// An example for the PM GUI toolkit: a slide list of three pages handed to it by a list manager, flicked once with the
// engine's input, and a grid of four menu elements. It prints the page the list settles on, its focus events and
// each grid element's slot.
using UnityEngine;

static class Example
{
    static void Main()
    {
        // The GUI camera, 10 screen pixels a unit, and the drag source that hands touches to the toolkit's objects.
        var cam = new GameObject("GuiCamera").AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 96;
        cam.transform.position = new Vector3(0, 0, -10);
        new GameObject("DragObserver").AddComponent<DragObserverPMGUI>().Cam = cam;

        // The slide list, its clipping, and a list manager whose three children become the pages.
        var listObject = new GameObject("SlideList");
        listObject.SetActive(false);
        listObject.transform.SetParent(cam.transform, false);
        listObject.transform.localPosition = new Vector3(0, 0, 10);
        var list = listObject.AddComponent<SlideListPMGUI>();
        list.visibleArea = new Vector2(54, 40);
        list.direction = DirectionPMGUI.Forward;
        // FocusChange repeats on each frame of the final approach; the page is printed when it changes.
        int focused = -1;
        list.FocusChange += page => { if (page != focused) System.Console.WriteLine("focus: page " + (focused = page)); };
        var manager = new GameObject("Pages");
        for (int i = 0; i < 3; i++) Plate("Page" + i, 40, 30).transform.SetParent(manager.transform, false);
        manager.AddComponent<ListManagerPMGUI>().list = list;
        listObject.SetActive(true);
        var clipping = listObject.AddComponent<ListClippingPMGUI>();
        clipping.list = list;
        clipping.elementMaterials = new[] { art };

        // A 20 x 10 grid of 4 x 3 cells; each element is a menu element that finds its bounds.
        var grid = new GameObject("Grid").AddComponent<GridPMGUI>();
        grid.elementMargin = new Vector2(1, 1);
        grid.GridCellSize = new Bounds(Vector3.zero, new Vector3(4, 3, 0));
        grid.Size = new Vector2(20, 10);
        for (int i = 0; i < 4; i++)
        {
            var cell = Plate("Cell" + i, 4, 3);
            cell.AddComponent<BoundsObjectPMGUI>();
            cell.AddComponent<MenuElementPMGUI>();
            grid.AddElement(cell);
            System.Console.WriteLine(cell.name + " slot: " + cell.transform.position);
        }

        // A flick to the left from the middle of the screen, then a second to let the list settle.
        Run(0.1f);
        for (int i = 0; i <= 10; i++)
        {
            Input.SetMouse(new Vector3(540 - 30 * i, 960, 0), true);
            EngineLoop.Frame();
        }
        Input.SetMouse(new Vector3(240, 960, 0), false);
        Run(1);
        System.Console.WriteLine("settled on page " + Mathf.Abs(list.CalculateCurrentElement()) + " at x " + list.parent.localPosition.x);
    }

    // The material the plates share, which the list's clipping keeps up to date.
    static readonly Material art = new Material(Shader.Find("Unlit/Transparent"));

    // A flat w x h plate, as a PMGUI element draws.
    static GameObject Plate(string name, float w, float h)
    {
        var plate = new GameObject(name);
        plate.AddComponent<MeshFilter>().sharedMesh = UtilPMGUI.PrepareMesh(w * 10, h * 10);
        plate.AddComponent<MeshRenderer>().sharedMaterial = art;
        return plate;
    }

    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += EngineLoop.FrameStep) EngineLoop.Frame();
    }
}
