// A popup that promotes an app with its icon; ClickButtonEvent carries the pressed button's label.
using UnityEngine;

public interface IPopupWithIcon
{
    event AdActionString ClickButtonEvent;
    void Initialize(Transform parent, string[] apps);
    bool IsAppInstalled(string appId);
    void ShowPopup(string appId, string title, string message, string[] buttons);
}
