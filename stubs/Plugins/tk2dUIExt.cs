// Stand-in for the tk2d UI-extension navigation plug-in: a manager that switches between the
// window objects under it and keeps a history. No slide animation (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIExtNavigationElement : MonoBehaviour
{
    public virtual void OnNavigatedTo(Dictionary<string, object> args) { }
    public virtual void OnNavigatedFrom() { }
    public void GoBack() => tk2dUIExtNavigationManager.Instance.GoBack();
}

public class tk2dUIExtNavigationManager : MonoBehaviour
{
    public enum SlideDirection { None, Left, Right, Up, Down }

    public static tk2dUIExtNavigationManager Instance { get; private set; }
    public tk2dUIExtNavigationElement Current { get; private set; }
    readonly List<tk2dUIExtNavigationElement> history = new List<tk2dUIExtNavigationElement>();

    void Awake()
    {
        Instance = this;
        foreach (Transform t in Windows()) if (t.gameObject.activeSelf && Current == null) Current = t.GetComponent<tk2dUIExtNavigationElement>();
    }

    void OnDestroy() { if (Instance == this) Instance = null; }

    IEnumerable<Transform> Windows()
    {
        for (int i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).GetComponent<tk2dUIExtNavigationElement>() != null) yield return transform.GetChild(i);
    }

    public void Navigate(string windowName, Dictionary<string, object> args, SlideDirection outDirection, SlideDirection inDirection)
    {
        tk2dUIExtNavigationElement target = null;
        foreach (var t in Windows()) if (t.name == windowName) target = t.GetComponent<tk2dUIExtNavigationElement>();
        if (target == null) { Debug.LogError("Navigation: no window named '" + windowName + "'"); return; }
        if (Current != null) history.Add(Current);
        Show(target, args);
    }

    public void GoBack()
    {
        if (history.Count == 0) return;
        var previous = history[history.Count - 1];
        history.RemoveAt(history.Count - 1);
        Show(previous, null);
    }

    void Show(tk2dUIExtNavigationElement target, Dictionary<string, object> args)
    {
        if (Current != null && Current != target)
        {
            Current.OnNavigatedFrom();
            Current.gameObject.SetActive(false);
        }
        Current = target;
        target.gameObject.SetActive(true);
        target.OnNavigatedTo(args);
    }
}
