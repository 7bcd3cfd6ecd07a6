/*
 * Plays the shared click sound from its AudioSource on request.
 */
using UnityEngine;

public class MusicController : Singleton<MusicController>
{
    [SerializeField]
    private AudioSource _click;

    public void ClickPlay()
    {
        _click.Play();
    }
}
