/*
 * Component whose OnEnable hook has an empty body, so enabling it does nothing.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CoinsPackButton : MonoBehaviour
{
    private void OnEnable()
    {

    }
}
