// Stand-in for the LeanTween tweening library (LeanTween, LTDescr, LeanTweenType): scale tweens only.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear = 1
}

// One scale tween: from the transform's scale at the start to `to` over `time` seconds.
public class LTDescr
{
    private readonly Transform _target;
    private readonly Vector3 _from, _to;
    private readonly float _time;
    private float _elapsed;
    private bool _pingPong;

    internal LTDescr(Transform target, Vector3 to, float time)
    {
        _target = target;
        _from = target.localScale;
        _to = to;
        _time = time;
    }

    // Linear is the only ease the game asks for.
    public LTDescr setEase(LeanTweenType easeType)
    {
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        _pingPong = true;
        return this;
    }

    // Returns false when the tween is over or its transform is gone.
    internal bool Step(float deltaTime)
    {
        if (_target == null)
        {
            return false;
        }
        _elapsed += deltaTime;
        var t = _time > 0 ? _elapsed / _time : 1f;
        if (_pingPong)
        {
            t %= 2f;
            _target.localScale = _from + (_to - _from) * (t <= 1f ? t : 2f - t);
            return true;
        }
        _target.localScale = _from + (_to - _from) * Math.Min(t, 1f);
        return t < 1f;
    }
}

// Also the runner: one instance on a hidden GameObject made on first use updates every live tween.
public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static LeanTween _runner;

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        if (_runner == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<LeanTween>();
        }
        var tween = new LTDescr(rectTrans, to, time);
        _tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        if (this != _runner)
        {
            return;
        }
        for (var i = _tweens.Count - 1; i >= 0; i--)
        {
            if (!_tweens[i].Step(Time.deltaTime))
            {
                _tweens.RemoveAt(i);
            }
        }
    }
}
