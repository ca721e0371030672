// Stand-in for Unity's built-in components: Collider, SphereCollider, BoxCollider2D, Collision2D,
// Physics (plain sphere casts), Animator (keeps its parameters and calls the animation-event
// methods that its prefab maps to triggers), AudioSource and AudioClip (no audio output), Light,
// Material, Mesh, MeshFilter, MeshRenderer, ParticleSystem and Camera (a plain top-down
// projection). No rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class BoxCollider2D : Collider
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
    }

    public class Collision2D
    {
        public Collision2D(Collider other) { collider = other; }

        public Collider collider { get; private set; }
        public Transform transform { get { return collider.transform; } }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static HashSet<Tuple<Collider, Collider>> s_triggerPairs = new HashSet<Tuple<Collider, Collider>>();
        internal static HashSet<Tuple<Collider, Collider>> s_collisionPairs = new HashSet<Tuple<Collider, Collider>>();

        /// <summary>Read only: a raycast changes nothing, so the scene is walked without a copy.</summary>
        static IEnumerable<T> Live<T>() where T : Collider
        {
            foreach (GameObject go in Host.s_objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_components)
                {
                    T col = c as T;
                    if (col != null && col.enabled && !col.m_destroyed)
                    {
                        yield return col;
                    }
                }
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>The nearest sphere in reach whose layer is in the mask; a sphere holding the origin is left out.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            foreach (SphereCollider sphere in Live<SphereCollider>())
            {
                if ((layerMask & (1 << sphere.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 oc = origin - sphere.WorldCenter;
                float r = sphere.WorldRadius;
                float c = oc.sqrMagnitude - r * r;
                if (c <= 0)
                {
                    continue;
                }
                float b = Vector3.Dot(oc, dir);
                float disc = b * b - c;
                if (b > 0 || disc < 0)
                {
                    continue;
                }
                float t = -b - (float)Math.Sqrt(disc);
                if (t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo.point = origin + dir * t;
                    hitInfo.distance = t;
                    hitInfo.collider = sphere;
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }

        /// <summary>Trigger enter and exit between a trigger sphere and a solid one; 2D collision enter between boxes.</summary>
        internal static void DispatchContacts()
        {
            // Unity needs a Rigidbody on one side and also sends OnTriggerStay every frame. Here
            // any trigger sphere touching a non-trigger sphere on another object counts, and only
            // Enter and Exit are sent. Other collider shapes never trigger.
            List<SphereCollider> spheres = Live<SphereCollider>().ToList();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            foreach (SphereCollider trigger in spheres.Where(s => s.isTrigger))
            {
                foreach (SphereCollider solid in spheres.Where(s => !s.isTrigger && s.gameObject != trigger.gameObject))
                {
                    float reach = trigger.WorldRadius + solid.WorldRadius;
                    if ((trigger.WorldCenter - solid.WorldCenter).sqrMagnitude <= reach * reach)
                    {
                        now.Add(Tuple.Create<Collider, Collider>(trigger, solid));
                    }
                }
            }
            foreach (Tuple<Collider, Collider> pair in now.Where(p => !s_triggerPairs.Contains(p)).ToList())
            {
                Notify(pair, "OnTriggerEnter");
            }
            foreach (Tuple<Collider, Collider> pair in s_triggerPairs.Where(p => !now.Contains(p)).ToList())
            {
                Notify(pair, "OnTriggerExit");
            }
            s_triggerPairs = now;

            // Boxes get only OnCollisionEnter2D, with none of the Stay or Exit messages Unity
            // sends, and the overlap test ignores their rotation.
            List<BoxCollider2D> boxes = Live<BoxCollider2D>().ToList();
            HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (Overlap(boxes[i], boxes[j]))
                    {
                        touching.Add(Tuple.Create<Collider, Collider>(boxes[i], boxes[j]));
                    }
                }
            }
            foreach (Tuple<Collider, Collider> pair in touching.Where(p => !s_collisionPairs.Contains(p)).ToList())
            {
                Host.SendToAll(pair.Item1.gameObject, "OnCollisionEnter2D", new Collision2D(pair.Item2));
                Host.SendToAll(pair.Item2.gameObject, "OnCollisionEnter2D", new Collision2D(pair.Item1));
            }
            s_collisionPairs = touching;
        }

        static void Notify(Tuple<Collider, Collider> pair, string message)
        {
            if (!pair.Item1.m_destroyed && !pair.Item2.m_destroyed)
            {
                Host.SendToAll(pair.Item1.gameObject, message, pair.Item2);
            }
            if (!pair.Item1.m_destroyed && !pair.Item2.m_destroyed)
            {
                Host.SendToAll(pair.Item2.gameObject, message, pair.Item1);
            }
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position;
            Vector3 sa = a.transform.lossyScale, sb = b.transform.lossyScale;
            float ax = pa.x + a.offset.x, ay = pa.y + a.offset.y, bx = pb.x + b.offset.x, by = pb.y + b.offset.y;
            return Math.Abs(ax - bx) <= (Math.Abs(a.size.x * sa.x) + Math.Abs(b.size.x * sb.x)) / 2
                && Math.Abs(ay - by) <= (Math.Abs(a.size.y * sa.y) + Math.Abs(b.size.y * sb.y)) / 2;
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        internal Dictionary<string, string> m_events = new Dictionary<string, string>();

        /// <summary>
        /// Parameters are only stored: no state machine or clips run, unlike Unity's Animator.
        /// </summary>
        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }

        /// <summary>A trigger mapped to an animation event calls that method on the object's behaviours next frame.</summary>
        public void SetTrigger(string name)
        {
            m_parameters[name] = true;
            string method;
            if (m_events.TryGetValue(name, out method))
            {
                GameObject go = gameObject;
                Host.s_frameActions.Add(() =>
                {
                    if (!go.m_destroyed)
                    {
                        Host.SendToAll(go, method);
                    }
                });
            }
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public float spatialBlend;
        public float pitch = 1f;
        public AudioClip clip;
        public bool loop;

        /// <summary>
        /// These make no sound and keep no playing state, unlike Unity's AudioSource.
        /// </summary>
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Material : Object
    {
        Dictionary<string, object> m_values = new Dictionary<string, object>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            m_values = new Dictionary<string, object>(source.m_values);
        }

        public Color GetColor(string name) { object v; return m_values.TryGetValue(name, out v) ? (Color)v : Color.white; }
        public void SetColor(string name, Color value) { m_values[name] = value; }
        public float GetFloat(string name) { object v; return m_values.TryGetValue(name, out v) ? (float)v : 0f; }
        public void SetFloat(string name, float value) { m_values[name] = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    /// <summary>Particles are emitted at the object, age with game time and die at the end of their lifetime.</summary>
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public float startLifetime;
            public float remainingLifetime;
        }

        public struct MainModule
        {
            internal ParticleSystem m_system;

            public ParticleSystemSimulationSpace simulationSpace
            {
                get { return m_system.m_simulationSpace; }
                set { m_system.m_simulationSpace = value; }
            }
        }

        List<Particle> m_particles = new List<Particle>();
        float m_lastTime;
        ParticleSystemSimulationSpace m_simulationSpace;

        /// <summary>Particles start at the system's origin, in its own space (Local, the default) or in the world's.</summary>
        public MainModule main { get { return new MainModule { m_system = this }; } }

        public int maxParticles = 1000;
        public float startLifetime = 5f;
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }

        /// <summary>
        /// withChildren is ignored and Play emits nothing by itself. Unity's Play also starts child
        /// systems when asked and emits at the emission rate.
        /// </summary>
        public void Play(bool withChildren) { isPlaying = true; m_lastTime = Time.time; }

        public void Emit(int count)
        {
            Age();
            for (int i = 0; i < count && m_particles.Count < maxParticles; i++)
            {
                // Particles get no velocity, so they stay where they were born unless SetParticles
                // moves them, whereas Unity moves them by their start speed.
                m_particles.Add(new Particle { position = m_simulationSpace == ParticleSystemSimulationSpace.Local ? Vector3.zero : transform.position, startLifetime = startLifetime, remainingLifetime = startLifetime });
            }
        }

        void Age()
        {
            float dt = Time.time - m_lastTime;
            m_lastTime = Time.time;
            for (int i = 0; i < m_particles.Count; i++)
            {
                Particle p = m_particles[i];
                p.remainingLifetime -= dt;
                m_particles[i] = p;
            }
            m_particles.RemoveAll(p => p.remainingLifetime <= 0);
        }

        public int GetParticles(Particle[] particles)
        {
            Age();
            int n = Math.Min(particles.Length, m_particles.Count);
            m_particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_particles = particles.Take(size).ToList();
        }
    }

    /// <summary>A top-down view: the screen's centre is the point under the camera, at pixelsPerUnit.</summary>
    public class Camera : Behaviour
    {
        public float pixelsPerUnit = 40f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.s_objects)
                {
                    if (!go.m_destroyed && go.activeInHierarchy && go.tag == "MainCamera")
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The camera's rotation and projection settings are ignored, unlike Unity. For example,
        /// with a 1280 by 720 screen and the eye at (0, 10, 0), the world point (2, 0, -1) gives
        /// (640 + 80, 360 - 40, 10), that is (720, 320, 10), where the last value is the height
        /// below the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - eye.x) * pixelsPerUnit,
                Screen.height / 2f + (position.z - eye.z) * pixelsPerUnit, eye.y - position.y);
        }

        /// <summary>
        /// The ray always starts at the camera's height and points straight down, whatever way the
        /// camera faces.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Ray(new Vector3(eye.x + (position.x - Screen.width / 2f) / pixelsPerUnit, eye.y,
                eye.z + (position.y - Screen.height / 2f) / pixelsPerUnit), Vector3.down);
        }
    }
}
