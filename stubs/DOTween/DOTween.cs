// Stand-in for DOTween (DG.Tweening): tweens that really move values, frame by frame, on the engine stand-in's loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  public delegate void TweenCallback();
  public enum Ease { Linear, OutSine }
  public enum LoopType { Restart, Yoyo }

  public class Tween {
    public float timeScale = 1;
    internal static List<Tween> all = new List<Tween>();
    internal object target;
    internal float delay, duration, waited, elapsed;
    internal int loops = 1, loopsDone, born = Engine.frame;
    internal LoopType loopType;
    internal Ease ease;
    internal bool relative, unscaled, paused, started;
    internal TweenCallback onStart, onComplete, onRewind, onStepComplete;

    internal Tween(float duration) {
      this.duration = duration;
      all.Add(this);
    }

    // Plays the tweens made before this frame that are not paused; drops those that end. With no
    // time passing, a tween leaves its values alone.
    internal static void Update(float dt, float unscaledDt) {
      foreach (var t in all.ToList()) {
        float step = (t.unscaled ? unscaledDt : dt) * t.timeScale;
        if (!t.paused && step > 0 && t.born < Engine.frame && all.Contains(t) && t.Run(step) >= 0) all.Remove(t);
      }
    }

    // Plays dt seconds on; returns the time left over once the last loop has ended, else -1.
    internal float Run(float dt) {
      if (waited < delay) {
        waited += dt;
        if (waited < delay) return -1;
        dt = waited - delay;
      }
      if (!started) {
        started = true;
        Begin();
        onStart?.Invoke();
      }
      for (float left; (left = Advance(dt)) >= 0; dt = left) {
        loopsDone++;
        onStepComplete?.Invoke();
        if (loops >= 0 && loopsDone >= loops) {
          onComplete?.Invoke();
          return left;
        }
      }
      return -1;
    }

    // Plays one loop on; returns the time left over when the loop ends, else -1.
    internal virtual float Advance(float dt) {
      elapsed += dt;
      float p = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
      if (loopType == LoopType.Yoyo && loopsDone % 2 == 1) p = 1 - p;
      Apply(ease == Ease.OutSine ? (float)Math.Sin(p * Math.PI / 2) : p);
      if (elapsed < duration) return -1;
      float left = elapsed - duration;
      elapsed = 0;
      return left;
    }

    internal virtual void Begin() { }
    internal virtual void Apply(float p) { }

    // Back to the start values, as before the first frame.
    internal virtual void Back() {
      if (started) Apply(0);
      waited = elapsed = 0;
      loopsDone = 0;
    }
  }

  // Moves a value from where it is when it first plays (plus the end value, if relative) to the end value.
  public class Tweener : Tween {
    readonly Func<float[]> get;
    readonly Action<float[]> set;
    readonly float[] end;
    float[] from;

    internal Tweener(object target, float duration, Func<float[]> get, Action<float[]> set, float[] end) : base(duration) {
      this.target = target;
      this.get = get;
      this.set = set;
      this.end = end;
    }

    internal override void Begin() => from = get();
    internal override void Apply(float p) => set(from.Select((f, i) => f + (relative ? end[i] : end[i] - f) * p).ToArray());
  }

  // Plays its tweens one after another, each from where the last ended. Its own ease is not applied.
  public class Sequence : Tween {
    internal List<Tween> items = new List<Tween>();
    int current;

    internal Sequence() : base(0) { }

    public Sequence Append(Tween t) {
      all.Remove(t);
      items.Add(t);
      return this;
    }

    internal override float Advance(float dt) {
      for (; current < items.Count; current++) {
        if ((dt = items[current].Run(dt)) < 0) return -1;
      }
      Restart();
      return dt;
    }

    internal override void Back() {
      base.Back();
      Restart();
    }

    void Restart() {
      current = 0;
      for (int i = items.Count - 1; i >= 0; i--) items[i].Back();
    }
  }

  public static class DOTween {
    public static Sequence Sequence() => new Sequence();
  }

  public static class DOVirtual {
    public static Tween DelayedCall(float delay, TweenCallback callback) => new Tween(0) { delay = delay, onComplete = callback };
  }

  public static class TweenSettingsExtensions {
    public static T SetDelay<T>(this T t, float delay) where T : Tween {
      t.delay = delay;
      return t;
    }

    // -1 loops forever.
    public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
      t.loops = loops;
      t.loopType = loopType;
      return t;
    }

    // On a sequence, makes its tweens relative.
    public static T SetRelative<T>(this T t) where T : Tween {
      t.relative = true;
      if (t is Sequence s) s.items.ForEach(i => i.relative = true);
      return t;
    }

    // True runs on unscaled time.
    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween {
      t.unscaled = isIndependentUpdate;
      return t;
    }

    public static T SetEase<T>(this T t, Ease ease) where T : Tween {
      t.ease = ease;
      return t;
    }

    public static T OnStart<T>(this T t, TweenCallback action) where T : Tween {
      t.onStart = action;
      return t;
    }

    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
      t.onComplete = action;
      return t;
    }

    public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween {
      t.onRewind = action;
      return t;
    }

    public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween {
      t.onStepComplete = action;
      return t;
    }

    // Pause, Play and Rewind do nothing on a null tween.
    public static void Pause(this Tween t) {
      if (t != null) t.paused = true;
    }

    public static void Play(this Tween t) {
      if (t != null) t.paused = false;
    }

    public static void Rewind(this Tween t) {
      if (t == null) return;
      t.Back();
      t.paused = true;
      t.onRewind?.Invoke();
    }
  }

  public static class ShortcutExtensions {
    static Tweener To(object target, float duration, Func<float[]> get, Action<float[]> set, params float[] end) =>
      new Tweener(target, duration, get, set, end);

    public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
      To(t, duration, () => new[] { t.position.x }, v => t.position = new Vector3(v[0], t.position.y, t.position.z), endValue);

    public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
      To(t, duration, () => new[] { t.position.y }, v => t.position = new Vector3(t.position.x, v[0], t.position.z), endValue);

    public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
      To(t, duration, () => new[] { t.localScale.x, t.localScale.y, t.localScale.z }, v => t.localScale = new Vector3(v[0], v[1], v[2]), endValue.x, endValue.y, endValue.z);

    public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
      To(t, duration, () => new[] { t.localScale.y }, v => t.localScale = new Vector3(t.localScale.x, v[0], t.localScale.z), endValue);

    // These act on the tweens made on this transform, not on those inside a sequence.
    public static void DOPause(this Transform t) => Tween.all.ForEach(x => x.paused |= x.target == (object)t);
    public static void DOPlay(this Transform t) => Tween.all.ForEach(x => x.paused &= x.target != (object)t);
    public static void DOKill(this Transform t) => Tween.all.RemoveAll(x => x.target == (object)t);

    public static Tweener DOFade(this Image i, float endValue, float duration) =>
      To(i, duration, () => new[] { i.color.a }, v => i.color = new Color(i.color.r, i.color.g, i.color.b, v[0]), endValue);

    public static Tweener DOFillAmount(this Image i, float endValue, float duration) =>
      To(i, duration, () => new[] { i.fillAmount }, v => i.fillAmount = v[0], endValue);

    public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
      To(r, duration, () => new[] { r.color.r, r.color.g, r.color.b, r.color.a }, v => r.color = new Color(v[0], v[1], v[2], v[3]), endValue.r, endValue.g, endValue.b, endValue.a);

    public static Tweener DOFade(this Material m, float endValue, float duration) =>
      To(m, duration, () => new[] { m.color.a }, v => m.color = new Color(m.color.r, m.color.g, m.color.b, v[0]), endValue);
  }
}
