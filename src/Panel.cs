using System;
using UnityEngine;

/// <summary>
/// A panel of PanelViewQueue; OnHide is raised when the queue closes it.
/// </summary>
public class Panel : MonoBehaviour
{
    public Action OnHide;
}
