// The prefabs the game loads by Resources path, built in code with the objects and components the code looks up on
// them: the native ad, the rate-this-app popup, the More Games window and its app icon.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each prefab in code and stores it under the Resources path the game loads it from;
/// nothing here is instantiated.
/// </summary>
public static class Prefabs
{
    public static void Register()
    {
        Resources.Register("PluginManager/NativeAd", NativeAd());
        Resources.Register("PluginManager/RTA", Prefab("RTA").AddComponent<PM.RateThisApp.PMRTA>().gameObject);
        // Each layout adds two entries, a canvas and an app icon, so the loop registers four
        // prefabs, such as ".../ValvitixMoreGamesCanvasPortrait" and ".../AppLandscape".
        foreach (string layout in new[] { "Portrait", "Landscape" })
        {
            Resources.Register("PluginManager/ValvitixMoreGames/ValvitixMoreGamesCanvas" + layout, MoreGamesCanvas(layout));
            Resources.Register("PluginManager/ValvitixMoreGames/App" + layout, AppIcon(layout));
        }
    }

    // A prefab's root is built inactive, so nothing on it wakes before Instantiate.
    static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject NativeAd()
    {
        // The root carries a Canvas and the NativeAdVariantManager, whose background field and six
        // variant fields are filled below, each variant built by Variant under the manager's
        // transform.
        var root = Prefab("NativeAd");
        root.AddComponent<RectTransform>();
        root.AddComponent<Canvas>();
        var manager = root.AddComponent<NativeAdVariantManager>();
        var background = UIKit.Image("Background", root.transform).gameObject;
        background.AddComponent<NativeAdBackgroundSetter>();
        // The background starts inactive, so an instance shows it only once code switches it on.
        background.SetActive(false);
        manager.background = background;
        manager.iPhone5Tall = Variant("iPhone5Tall", manager);
        manager.iPhone5Wide = Variant("iPhone5Wide", manager);
        manager.iPadTall = Variant("iPadTall", manager);
        manager.iPadWide = Variant("iPadWide", manager);
        manager.iPhoneTall = Variant("iPhoneTall", manager);
        manager.iPhoneWide = Variant("iPhoneWide", manager);
        return root;
    }

    static NativeAdVariant Variant(string name, NativeAdVariantManager manager)
    {
        // Each variant is a child of the manager's object, holding an image, an icon, a title, a
        // social-context text and an Install button with its call-to-action text inside it.
        var go = UIKit.Rect(name, manager.transform).gameObject;
        var v = go.AddComponent<NativeAdVariant>();
        v.image = UIKit.Image("Image", go.transform);
        v.icon = UIKit.Image("Icon", go.transform);
        v.title = UIKit.Text("Title", go.transform);
        v.socialContext = UIKit.Text("SocialContext", go.transform);
        // Install gets no click handler here; only Close gets one, wired to the manager's
        // VariantCloseButtonPressed.
        v.button = UIKit.Button("Install", go.transform, null);
        v.callToAction = UIKit.Text("CallToAction", v.button.transform);
        UIKit.Button("Close", go.transform, manager.VariantCloseButtonPressed, "X");
        // Each variant starts inactive, so an instantiated ad shows none of the six until code
        // activates one.
        go.SetActive(false);
        return v;
    }

    static GameObject MoreGamesCanvas(string layout)
    {
        var root = Prefab("ValvitixMoreGamesCanvas" + layout);
        root.AddComponent<RectTransform>();
        // The window manager's fields are filled with the objects below: the root's Canvas, an
        // EventSystem child, a Dimmer image, and a MoreGames parent that holds the banner, the
        // scroll view and the close button.
        var window = root.AddComponent<PM.MoreGames.ValvitixMoreGamesWindowManager>();
        window.AMMoreGamecCanvas = root.AddComponent<Canvas>();
        window.EventSystem = UIKit.Obj("EventSystem", root.transform).AddComponent<UnityEngine.EventSystems.EventSystem>();
        window.Dimmer = UIKit.Image("Dimmer", root.transform);
        window.MoreGamesParent = UIKit.Rect("MoreGames", root.transform);
        window.banner = UIKit.Rect("Banner", window.MoreGamesParent).gameObject.AddComponent<PM.MoreGames.AppBanner>();
        // The banner's RawImage and Button sit on the banner object itself, next to its AppBanner.
        window.banner.bannerImage = window.banner.gameObject.AddComponent<RawImage>();
        window.banner.button = window.banner.gameObject.AddComponent<Button>();
        var scroll = UIKit.Rect("ScrollView", window.MoreGamesParent);
        window.ScrollView = scroll.gameObject.AddComponent<ScrollRect>();
        window.ScrollViewLayout = scroll.gameObject.AddComponent<LayoutElement>();
        // The list content is a child of the scroll view object and is kept as
        // MoreGamesListTransform.
        window.MoreGamesListTransform = UIKit.Rect("Content", scroll);
        // Close calls the window's Exit, and the window keeps the button's object as exitButton.
        window.exitButton = UIKit.Button("Close", window.MoreGamesParent, window.Exit, "X").gameObject;
        return root;
    }

    static GameObject AppIcon(string layout)
    {
        var root = Prefab("App" + layout);
        root.AddComponent<RectTransform>();
        // The RawImage and Button go on the root beside AppIcon; the name text and the "INSTALLED"
        // mark are child objects.
        var icon = root.AddComponent<PM.MoreGames.AppIcon>();
        icon.icon = root.AddComponent<RawImage>();
        icon.button = root.AddComponent<Button>();
        icon.appName = UIKit.Text("AppName", root.transform);
        icon.installedMark = UIKit.Text("Installed", root.transform, "INSTALLED").gameObject;
        return root;
    }
}
