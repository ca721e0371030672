// Stand-in for DOTween (DG.Tweening): DOTween.To, DOLocalMoveZ, DOLocalRotate and DOPath return a
// Tweener with SetEase, SetLoops, Play and Pause. Tweens advance with the engine stand-in's frames;
// a path is followed point to point; a rotation takes the shorter way round on each axis.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InOutSine,
        Flash,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public enum PathType
    {
        Linear,
        CatmullRom,
    }

    public enum PathMode
    {
        Ignore,
        Full3D,
    }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tweener
    {
        internal Action<float> m_apply;
        internal Transform m_target;
        internal float m_duration;
        internal float m_elapsed;
        internal int m_loops = 1;
        internal LoopType m_loopType;
        internal Ease m_ease;
        internal bool m_playing = true;

        public Tweener SetEase(Ease ease) { m_ease = ease; return this; }
        public Tweener SetLoops(int loops, LoopType loopType) { m_loops = loops; m_loopType = loopType; return this; }
        public Tweener Play() { m_playing = true; return this; }
        public Tweener Pause() { m_playing = false; return this; }

        /// <summary>Returns false once the tween has completed.</summary>
        internal bool Advance(float deltaTime)
        {
            if (m_target != null && m_target.gameObject == null)
            {
                return false;
            }
            if (!m_playing)
            {
                return true;
            }
            m_elapsed += deltaTime;
            int loop = m_duration > 0 ? (int)(m_elapsed / m_duration) : int.MaxValue;
            bool complete = m_loops >= 0 && loop >= Math.Max(1, m_loops);
            if (complete)
            {
                loop = Math.Max(1, m_loops) - 1;
            }
            float t = complete ? 1f : (m_elapsed - loop * m_duration) / m_duration;
            if (m_loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            // Only InOutSine bends the curve here. Linear and Flash both run linearly, whereas
            // DOTween's Flash ease gives a flashing curve.
            m_apply(m_ease == Ease.InOutSine ? -(MathF.Cos(MathF.PI * t) - 1f) / 2f : t);
            return !complete;
        }
    }

    public static class DOTween
    {
        internal static List<Tweener> s_tweens = new List<Tweener>();

        internal static Tweener Add(Transform target, float duration, Action<float> apply)
        {
            Tweener tweener = new Tweener { m_target = target, m_duration = duration, m_apply = apply };
            s_tweens.Add(tweener);
            return tweener;
        }

        internal static void Advance()
        {
            foreach (Tweener tweener in s_tweens.ToArray())
            {
                if (!tweener.Advance(Time.deltaTime))
                {
                    s_tweens.Remove(tweener);
                }
            }
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = getter();
            return Add(null, duration, t => setter(start + (endValue - start) * t));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.z;
            return DOTween.Add(target, duration, t =>
            {
                Vector3 p = target.localPosition;
                p.z = start + (endValue - start) * t;
                target.localPosition = p;
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localEulerAngles;
            Vector3 delta = new Vector3(DeltaAngle(start.x, endValue.x), DeltaAngle(start.y, endValue.y), DeltaAngle(start.z, endValue.z));
            return DOTween.Add(target, duration, t => target.localEulerAngles = start + delta * t);
        }

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>
        /// pathType, pathMode and resolution are ignored, so the target always moves along straight
        /// legs from its current position through each point, while DOTween curves a CatmullRom
        /// path.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            List<Vector3> points = new List<Vector3> { target.position };
            points.AddRange(path);
            float total = 0;
            for (int i = 1; i < points.Count; i++)
            {
                total += Vector3.Distance(points[i - 1], points[i]);
            }
            return DOTween.Add(target, duration, t =>
            {
                float along = t * total;
                for (int i = 1; i < points.Count; i++)
                {
                    float leg = Vector3.Distance(points[i - 1], points[i]);
                    if (along <= leg || i == points.Count - 1)
                    {
                        target.position = leg > 0 ? Vector3.MoveTowards(points[i - 1], points[i], along) : points[i];
                        return;
                    }
                    along -= leg;
                }
            });
        }
    }
}
