using CodeStage.AntiCheat.ObscuredTypes;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using YANDEX;

public class CoinsPackButton : MonoBehaviour
{
    /// <summary>
    /// Empty handler; enabling this component changes no state.
    /// </summary>
    private void OnEnable()
    {

    }
}
