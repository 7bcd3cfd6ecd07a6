using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens panels by GameObject name over the current one; Hide closes the top one.
/// </summary>
public class PanelViewQueue : Singleton<PanelViewQueue>
{
    [SerializeField]
    private Panel[] _panels;

    private readonly Stack<Panel> _opened = new Stack<Panel>();

    public void Show(string panelName)
    {
        var panel = Array.Find(_panels, p => p.gameObject.name == panelName);
        _opened.Push(panel);
        panel.gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (_opened.Count == 0)
            return;
        var panel = _opened.Pop();
        panel.gameObject.SetActive(false);
        panel.OnHide?.Invoke();
    }
}
