// Replacement for DOTween (namespace DG.Tweening), which no registry here serves: a tween reads its
// start value when its delay has run out, eases towards its end value, and is moved on each frame
// by one kept GameObject that is made when the first tween starts.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

/// <summary>
/// Only four of DOTween's eases exist here.
/// </summary>
public enum Ease
{
    OutQuad,
    OutSine,
    InQuint,
    Flash
}

/// <summary>
/// Only Yoyo exists here; DOTween also has Restart and Incremental.
/// </summary>
public enum LoopType
{
    Yoyo
}

/// <summary>
/// A tween or a delayed call; it is set up through TweenSettingsExtensions.
/// </summary>
public class Tween
{
    internal object _target;
    internal Func<Action<float>> _begin;
    internal Action<float> _apply;
    internal float _duration, _delay, _elapsed;
    internal Ease _ease = Ease.OutQuad;
    internal int _loops = 1, _completedLoops;
    internal bool _yoyo, _killed;
    internal Action _onComplete, _onStepComplete;

    public int CompletedLoops() => _completedLoops;

    /// <summary>
    /// Goes back to the start value and plays again, delay included.
    /// </summary>
    public void Restart()
    {
        _elapsed = 0f;
        _completedLoops = 0;
        _apply?.Invoke(0f);
    }

    /// <summary>
    /// Moves the tween on; false once it is done or killed.
    /// </summary>
    internal bool Step(float deltaTime)
    {
        _elapsed += deltaTime;
        if (_killed || _elapsed < _delay)
        {
            return !_killed;
        }
        _apply = _apply ?? _begin();
        float t = _duration > 0f ? Math.Min(1f, (_elapsed - _delay) / _duration) : 1f;
        _apply(Eased(_yoyo && _completedLoops % 2 == 1 ? 1f - t : t));
        if (t < 1f)
        {
            return true;
        }
        _completedLoops++;
        _elapsed = _delay;
        _onStepComplete?.Invoke();
        if (_loops >= 0 && _completedLoops >= _loops)
        {
            _onComplete?.Invoke();
            return false;
        }
        return !_killed;
    }

    private float Eased(float t)
    {
        switch (_ease)
        {
            case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2.0);
            case Ease.InQuint: return t * t * t * t * t;
            // Flash runs here as a plain linear curve, without its flashes.
            case Ease.Flash: return t;
            default: return t * (2f - t);
        }
    }
}

public class Tweener : Tween
{
}

public static class TweenSettingsExtensions
{
    public static T SetEase<T>(this T tween, Ease ease) where T : Tween
    {
        tween._ease = ease;
        return tween;
    }

    public static T SetDelay<T>(this T tween, float delay) where T : Tween
    {
        tween._delay = delay;
        return tween;
    }

    /// <summary>
    /// -1 loops for ever.
    /// </summary>
    public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
    {
        tween._loops = loops;
        tween._yoyo = loopType == LoopType.Yoyo;
        return tween;
    }

    public static T OnComplete<T>(this T tween, Action action) where T : Tween
    {
        tween._onComplete = action;
        return tween;
    }

    public static T OnStepComplete<T>(this T tween, Action action) where T : Tween
    {
        tween._onStepComplete = action;
        return tween;
    }
}

public static class DOTween
{
    /// <summary>
    /// Takes Func and Action here and returns a Tweener, where DOTween takes DOGetter and DOSetter
    /// and returns a TweenerCore.
    /// </summary>
    public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) => To(null, getter, setter, endValue, duration);

    /// <summary>
    /// Returns nothing and has no complete argument, unlike DOTween, whose Kill returns how many
    /// tweens it killed; the marked tweens leave the list on the runner's next Update.
    /// </summary>
    public static void Kill(object target) => TweenRunner.Kill(target);

    internal static Tweener To(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
    {
        return Play(target, duration, () =>
        {
            float start = getter();
            return t => setter(start + (endValue - start) * t);
        });
    }

    internal static Tweener Play(object target, float duration, Func<Action<float>> begin)
    {
        var tween = new Tweener { _target = target, _duration = duration, _begin = begin };
        TweenRunner.Add(tween);
        return tween;
    }
}

public static class DOVirtual
{
    public static Tween DelayedCall(float delay, Action callback) => DOTween.Play(null, 0f, () => t => { }).SetDelay(delay).OnComplete(callback);
}

public static class ShortcutExtensions
{
    public static Tweener DOFloat(this Material material, float endValue, string property, float duration)
    {
        return DOTween.To(material, () => material.GetFloat(property), x => material.SetFloat(property, x), endValue, duration);
    }

    public static Tweener DOColor(this Material material, Color endValue, float duration)
    {
        return DOTween.Play(material, duration, () =>
        {
            Color s = material.GetColor("_Color");
            return t => material.SetColor("_Color", new Color(s.r + (endValue.r - s.r) * t, s.g + (endValue.g - s.g) * t, s.b + (endValue.b - s.b) * t, s.a + (endValue.a - s.a) * t));
        });
    }

    public static Tweener DOFade(this CanvasGroup canvasGroup, float endValue, float duration)
    {
        return DOTween.To(canvasGroup, () => canvasGroup.alpha, x => canvasGroup.alpha = x, endValue, duration);
    }

    public static Tweener DOFade(this Text text, float endValue, float duration)
    {
        return DOTween.To(text, () => text.color.a, x => text.color = new Color(text.color.r, text.color.g, text.color.b, x), endValue, duration);
    }

    /// <summary>
    /// Returns nothing, unlike DOTween's DOKill, which returns the number of tweens killed.
    /// </summary>
    public static void DOKill(this Component target) => DOTween.Kill(target);
}

/// <summary>
/// Moves every running tween on each frame, from one kept GameObject.
/// </summary>
internal class TweenRunner : MonoBehaviour
{
    private static TweenRunner _instance;
    private readonly List<Tween> _tweens = new List<Tween>();

    internal static void Add(Tween tween)
    {
        if (_instance == null)
        {
            var runner = new GameObject("[DOTween]");
            DontDestroyOnLoad(runner);
            _instance = runner.AddComponent<TweenRunner>();
        }
        _instance._tweens.Add(tween);
    }

    internal static void Kill(object target)
    {
        if (_instance != null)
        {
            _instance._tweens.FindAll(t => t._target == target).ForEach(t => t._killed = true);
        }
    }

    private void Update()
    {
        foreach (Tween tween in _tweens.ToArray())
        {
            try
            {
                if (!tween.Step(Time.deltaTime))
                {
                    _tweens.Remove(tween);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                _tweens.Remove(tween);
            }
        }
    }
}
