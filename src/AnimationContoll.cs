/*
 * Plays a named clip on this object's Animation component and runs a callback once it stops,
 * checking once per frame.
 */
using System.Collections;
using UnityEngine;

public class AnimationContoll : MonoBehaviour
{
    protected Animation _animation;

    [SerializeField]
    protected bool _animationOn;

    private void Awake()
    {
        if (_animationOn)
        {
            _animation = gameObject.GetComponent<Animation>();
        }
    }

    private IEnumerator PlayAnimationWithCallback(string animationName, System.Action action)
    {
        _animation.Play(animationName);

        // This loop yields at least one frame before it reads isPlaying, so the callback never
        // runs in the same frame as Play.
        do
        {
            yield return null;
        } while (_animation.isPlaying);

        action?.Invoke();
    }
}
