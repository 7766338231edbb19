// Stand-in for DOTween (DG.Tweening): the tweens, eases and shortcuts the game calls, run by the
// engine stand-in's frame loop through TweenRunner.Update(dt) and dropped by TweenRunner.Clear().
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Imitates the parts of DOTween that the game calls. A Tweener registers itself when it is
    /// made. It reads its start value through its begin closure only once its delay has passed. A
    /// tween whose target object is destroyed is dropped without its OnComplete. The shortcut
    /// extensions each build a Tweener whose closure holds the start and end values and writes the
    /// eased value back.
    /// </summary>
    public delegate void TweenCallback();

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public enum Ease
    {
        Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InExpo, OutExpo, InBack, OutBack, OutBounce, OutElastic
    }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, LocalAxisAdd }

    public static class DOTween
    {
        /// <summary>
        /// Does nothing in this stub and ignores its arguments, unlike DOTween, which sets itself
        /// up here and applies the given options.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null,
            LogBehaviour? logBehaviour = null)
        {
        }
    }

    public class Tweener
    {
        // Frames of 0.02 s summed as floats fall a hair short of round times.
        const double Eps = 1e-4;

        readonly UnityEngine.Object target;
        readonly bool hasTarget;
        readonly float duration;
        // Reads the start value (given whether the tween is relative) and returns the setter of an eased progress.
        readonly Func<bool, Action<float>> begin;
        Action<float> apply;
        Ease ease = Ease.OutQuad;
        TweenCallback onComplete;
        bool relative;
        float delay;
        int loops = 1;
        LoopType loopType;
        double elapsed;
        internal bool dead;

        internal Tweener(UnityEngine.Object target, float duration, Func<bool, Action<float>> begin)
        {
            this.target = target;
            hasTarget = target is not null;
            this.duration = duration;
            this.begin = begin;
            TweenRunner.Add(this);
        }

        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }
        public Tweener SetRelative() { relative = true; return this; }
        public Tweener SetDelay(float delay) { this.delay = delay; return this; }

        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops == 0 ? 1 : loops;
            this.loopType = loopType;
            return this;
        }

        internal void Step(float dt)
        {
            if (hasTarget && target == null)
            {
                dead = true;
                return;
            }
            elapsed += dt;
            double t = elapsed - delay;
            if (t < -Eps)
            {
                return;
            }
            apply ??= begin(relative);
            bool yoyo = loopType == LoopType.Yoyo;
            bool done = duration <= 0 || (loops > 0 && t >= (double)duration * loops - Eps);
            double p;
            if (done)
            {
                p = yoyo && loops % 2 == 0 ? 0 : 1;
            }
            else
            {
                double q = Math.Max(t, 0) / duration;
                int i = (int)q;
                p = yoyo && i % 2 == 1 ? 1 - (q - i) : q - i;
            }
            apply(Curve(ease, (float)p));
            if (done)
            {
                dead = true;
                onComplete?.Invoke();
            }
        }

        static float Curve(Ease e, float p)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            float pi = MathF.PI;
            switch (e)
            {
                case Ease.InSine: return 1 - MathF.Cos(p * pi / 2);
                case Ease.OutSine: return MathF.Sin(p * pi / 2);
                case Ease.InOutSine: return (1 - MathF.Cos(p * pi)) / 2;
                case Ease.InQuad: return p * p;
                case Ease.OutQuad: return p * (2 - p);
                case Ease.InOutQuad: return p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: return 1 - (1 - p) * (1 - p) * (1 - p);
                case Ease.InExpo: return p <= 0 ? 0 : MathF.Pow(2, 10 * p - 10);
                case Ease.OutExpo: return p >= 1 ? 1 : 1 - MathF.Pow(2, -10 * p);
                case Ease.InBack: return c3 * p * p * p - c1 * p * p;
                case Ease.OutBack: return 1 + c3 * (p - 1) * (p - 1) * (p - 1) + c1 * (p - 1) * (p - 1);
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (p < 1 / d) return n * p * p;
                    if (p < 2 / d) { p -= 1.5f / d; return n * p * p + 0.75f; }
                    if (p < 2.5f / d) { p -= 2.25f / d; return n * p * p + 0.9375f; }
                    p -= 2.625f / d;
                    return n * p * p + 0.984375f;
                case Ease.OutElastic:
                    if (p <= 0 || p >= 1) return p;
                    return MathF.Pow(2, -10 * p) * MathF.Sin((p * 10 - 0.75f) * 2 * pi / 3) + 1;
                default: return p;
            }
        }
    }

    public static class TweenRunner
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener t) { tweens.Add(t); }

        // Advances the tweens alive when it is called; those created by callbacks start next time.
        public static void Update(float dt)
        {
            foreach (Tweener t in tweens.ToArray())
            {
                if (!t.dead)
                {
                    t.Step(dt);
                }
            }
            tweens.RemoveAll(t => t.dead);
        }

        public static void Clear()
        {
            tweens.ForEach(t => t.dead = true);
            tweens.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        static float L(float a, float b, float p) { return a + (b - a) * p; }

        static float End(bool on, float start, float value, bool rel) { return !on ? start : rel ? start + value : value; }

        // Tweens the given axes of a Transform vector; the other axes are left as they are at each step.
        static Tweener Vec(Transform tr, float d, Func<Vector3> get, Action<Vector3> set, Vector3 v,
            bool ax, bool ay, bool az)
        {
            return new Tweener(tr, d, rel =>
            {
                Vector3 s = get();
                Vector3 e = new Vector3(End(ax, s.x, v.x, rel), End(ay, s.y, v.y, rel), End(az, s.z, v.z, rel));
                return p =>
                {
                    Vector3 c = get();
                    Vector3 n = new Vector3(ax ? L(s.x, e.x, p) : c.x, ay ? L(s.y, e.y, p) : c.y, az ? L(s.z, e.z, p) : c.z);
                    // A move of zero (delay_do) writes nothing.
                    if (n.x != c.x || n.y != c.y || n.z != c.z)
                    {
                        set(n);
                    }
                };
            });
        }

        static Tweener Move(Transform tr, Vector3 v, float d, bool ax, bool ay, bool az)
        {
            return Vec(tr, d, () => tr.position, x => tr.position = x, v, ax, ay, az);
        }

        static Tweener Scale(Transform tr, Vector3 v, float d, bool ax, bool ay, bool az)
        {
            return Vec(tr, d, () => tr.localScale, x => tr.localScale = x, v, ax, ay, az);
        }

        public static Tweener DOMove(this Transform tr, Vector3 end, float d) { return Move(tr, end, d, true, true, true); }
        public static Tweener DOMoveX(this Transform tr, float x, float d) { return Move(tr, new Vector3(x, 0, 0), d, true, false, false); }
        public static Tweener DOMoveY(this Transform tr, float y, float d) { return Move(tr, new Vector3(0, y, 0), d, false, true, false); }
        public static Tweener DOScale(this Transform tr, Vector3 end, float d) { return Scale(tr, end, d, true, true, true); }
        public static Tweener DOScale(this Transform tr, float s, float d) { return Scale(tr, new Vector3(s, s, s), d, true, true, true); }
        public static Tweener DOScaleX(this Transform tr, float x, float d) { return Scale(tr, new Vector3(x, 0, 0), d, true, false, false); }
        public static Tweener DOScaleY(this Transform tr, float y, float d) { return Scale(tr, new Vector3(0, y, 0), d, false, true, false); }

        // Only z turns. Fast takes the shortest way to the angle; LocalAxisAdd and SetRelative add the value.
        public static Tweener DORotate(this Transform tr, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(tr, d, rel =>
            {
                float s = tr.eulerAngles.z;
                float e = rel || mode == RotateMode.LocalAxisAdd ? s + end.z : s + ((end.z - s) % 360 + 540) % 360 - 180;
                return p =>
                {
                    Vector3 c = tr.eulerAngles;
                    tr.eulerAngles = new Vector3(c.x, c.y, L(s, e, p));
                };
            });
        }

        // Goes to end along the ease; y gets an arc of height jumpPower for each jump.
        public static Tweener DOJump(this Transform tr, Vector3 end, float jumpPower, int numJumps, float d)
        {
            return new Tweener(tr, d, rel =>
            {
                Vector3 s = tr.position;
                Vector3 e = rel ? new Vector3(s.x + end.x, s.y + end.y, s.z + end.z) : end;
                return p =>
                {
                    float q = p * numJumps, f = q - MathF.Floor(q);
                    tr.position = new Vector3(L(s.x, e.x, p), L(s.y, e.y, p) + jumpPower * 4 * f * (1 - f), L(s.z, e.z, p));
                };
            });
        }

        static Tweener Fade(UnityEngine.Object target, float d, Func<Color> get, Action<Color> set, float a)
        {
            return new Tweener(target, d, rel =>
            {
                float s = get().a, e = rel ? s + a : a;
                return p =>
                {
                    Color c = get();
                    c.a = L(s, e, p);
                    set(c);
                };
            });
        }

        public static Tweener DOFade(this SpriteRenderer r, float a, float d) { return Fade(r, d, () => r.color, c => r.color = c, a); }
        // Materials outlive their objects here: such a tween is never dropped.
        public static Tweener DOFade(this Material m, float a, float d) { return Fade(null, d, () => m.color, c => m.color = c, a); }
        // UI.Image and UI.Text.
        public static Tweener DOFade(this UnityEngine.UI.Graphic g, float a, float d) { return Fade(g, d, () => g.color, c => g.color = c, a); }

        public static Tweener DOColor(this Camera cam, Color end, float d)
        {
            return new Tweener(cam, d, rel =>
            {
                Color s = cam.backgroundColor;
                Color e = rel ? new Color(s.r + end.r, s.g + end.g, s.b + end.b, s.a + end.a) : end;
                return p => cam.backgroundColor = new Color(L(s.r, e.r, p), L(s.g, e.g, p), L(s.b, e.b, p), L(s.a, e.a, p));
            });
        }
    }
}
