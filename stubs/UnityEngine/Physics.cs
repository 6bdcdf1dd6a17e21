// Stand-in for the Unity engine: plain rendering and physics. Nothing is simulated; rays and 2D
// triggers are found from boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            name = source.name;
        }
    }

    // On first access the renderer gets its own copies of its shared materials, as in Unity.
    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] private bool instanced;

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    // The copies keep the plain names; Unity appends " (Instance)" to them.
                    sharedMaterials = sharedMaterials.Select(material => new Material(material)).ToArray();
                    instanced = true;
                }
                return sharedMaterials;
            }
        }

        public Material material
        {
            get { return materials[0]; }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        public bool useGravity = true;
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        // Boxes are scaled by the world scale around the world position; rotation is ignored.
        // A box that holds the origin is skipped, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            foreach (BoxCollider box in Engine.Active<BoxCollider>().Where(box => box.enabled))
            {
                Vector3 scale = box.transform.lossyScale;
                Vector3 center = box.transform.position + Vector3.Scale(scale, box.center);
                Vector3 half = Vector3.Scale(scale, box.size) / 2;
                float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
                float[] min = { center.x - Math.Abs(half.x), center.y - Math.Abs(half.y), center.z - Math.Abs(half.z) };
                float[] max = { center.x + Math.Abs(half.x), center.y + Math.Abs(half.y), center.z + Math.Abs(half.z) };
                if (Enumerable.Range(0, 3).All(i => o[i] >= min[i] && o[i] <= max[i])) continue;
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (d[i] == 0)
                    {
                        if (o[i] < min[i] || o[i] > max[i]) far = -1;
                        continue;
                    }
                    float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) return true;
            }
            return false;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    // Sends OnTriggerEnter2D and OnTriggerExit2D to both objects when an enabled trigger box starts
    // or stops overlapping another enabled box in the x-y plane.
    internal static class Physics2D
    {
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        public static void SendTriggerMessages()
        {
            List<BoxCollider2D> boxes = Engine.Active<BoxCollider2D>().Where(box => box.enabled).ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    // No Rigidbody2D is needed here, though Unity sends trigger messages only when
                    // one of the two objects has one.
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && boxes[i].gameObject != boxes[j].gameObject && Overlap(boxes[i], boxes[j]))
                    {
                        now.Add((boxes[i], boxes[j]));
                    }
                }
            }
            foreach ((BoxCollider2D a, BoxCollider2D b) in now.Where(pair => !touching.Contains(pair)).ToList())
            {
                Send(a, b, "OnTriggerEnter2D");
            }
            foreach ((BoxCollider2D a, BoxCollider2D b) in touching.Where(pair => !now.Contains(pair)).ToList())
            {
                Send(a, b, "OnTriggerExit2D");
            }
            touching = now;
        }

        private static void Send(BoxCollider2D a, BoxCollider2D b, string message)
        {
            foreach ((BoxCollider2D self, BoxCollider2D other) in new[] { (a, b), (b, a) })
            {
                if (!self || !self.gameObject.activeInHierarchy) continue;
                foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    Engine.Call(behaviour, message, other);
                }
            }
        }

        private static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            (Vector3 aMin, Vector3 aMax) = Bounds(a);
            (Vector3 bMin, Vector3 bMax) = Bounds(b);
            return aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y;
        }

        private static (Vector3, Vector3) Bounds(BoxCollider2D box)
        {
            Vector3 scale = box.transform.lossyScale;
            Vector3 center = box.transform.position + new Vector3(box.offset.x * scale.x, box.offset.y * scale.y, 0);
            Vector3 half = new Vector3(Math.Abs(box.size.x * scale.x) / 2, Math.Abs(box.size.y * scale.y) / 2, 0);
            return (center - half, center + half);
        }

        public static void Clear()
        {
            touching.Clear();
        }
    }

    // A perspective projection from the camera's position looking along +z, 60 degrees of field
    // of view.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Engine.Active<Camera>().FirstOrDefault(camera => camera.enabled && camera.gameObject.tag == "MainCamera"); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float focal = Screen.height / 2f / (float)Math.Tan(Math.PI / 6);
            return new Vector3(Screen.width / 2f + d.x / d.z * focal, Screen.height / 2f + d.y / d.z * focal, d.z);
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Every argument is ignored; Unity builds the sprite from the texture region, pivot
            // and pixels per unit.
            return new Sprite();
        }
    }

    // No assets ship, so nothing loads.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
