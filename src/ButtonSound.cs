/*
 * Makes the attached Button call MusicController.instance.ClickPlay on every click.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class ButtonSound : MonoBehaviour
{
   
    void Awake()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(MusicController.instance.ClickPlay);
    }

}
