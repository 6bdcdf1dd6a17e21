// Stand-in for the Unity engine: the scene and its frame. The start and the tests call Frame
// once a frame and Clear to empty the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int frameCount;
        internal static double time;

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frameCount++;
            Input.BeginFrame();
            foreach (MonoBehaviour behaviour in Behaviours().Where(behaviour => !behaviour.started))
            {
                if (!Alive(behaviour)) continue;
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(behaviour => behaviour.started))
            {
                if (Alive(behaviour)) Call(behaviour, "Update");
            }
            ResumeCoroutines();
            GUILayout.BeginPass();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (Alive(behaviour)) Call(behaviour, "OnGUI");
            }
            GUILayout.EndPass();
            // Trigger messages come after Update and OnGUI here; Unity sends them in its physics
            // step, before Update.
            Physics2D.SendTriggerMessages();
            DestroyQueued();
        }

        public static void Clear()
        {
            foreach (GameObject gameObject in objects) MarkDestroyed(gameObject);
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Physics2D.Clear();
            GUILayout.Clear();
            Input.Clear();
        }

        internal static void Register(GameObject gameObject)
        {
            objects.Add(gameObject);
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            return objects.Where(gameObject => gameObject.activeInHierarchy).ToList();
        }

        // For the start's listing of the scene.
        public static IEnumerable<GameObject> ActiveRoots()
        {
            return ActiveObjects().Where(gameObject => gameObject.transform.parent == null);
        }

        internal static IEnumerable<T> Active<T>()
        {
            return ActiveObjects().SelectMany(gameObject => gameObject.components.OfType<T>()).ToList();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Active<MonoBehaviour>().Where(behaviour => behaviour.enabled).ToList();
        }

        private static bool Alive(Behaviour behaviour)
        {
            return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        // Awake on every component that has not woken yet, once its object is active.
        internal static void Wake(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy) return;
            foreach (Component component in gameObject.components.ToList())
            {
                if (component.awoken) continue;
                component.awoken = true;
                Call(component, "Awake");
            }
            foreach (Transform child in gameObject.transform)
            {
                Wake(child.gameObject);
            }
        }

        // Messages are found by name, public or not, also where a base class declares them.
        internal static void Call(Component component, string message, params object[] arguments)
        {
            MethodInfo method = FindMessage(component.GetType(), message);
            if (method == null || method.GetParameters().Length != arguments.Length) return;
            try
            {
                method.Invoke(component, arguments);
            }
            catch (TargetInvocationException ex)
            {
                Debug.Log("Exception in " + component.GetType().Name + "." + message + ": " + ex.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo method)) return method;
            for (Type declaring = type; method == null && declaring != typeof(Component); declaring = declaring.BaseType)
            {
                method = declaring.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(candidate => candidate.Name == message);
            }
            messages[(type, message)] = method;
            return method;
        }

        internal static void AddCoroutine(Coroutine coroutine)
        {
            // This starts even when the owner is inactive, where Unity refuses with an error; the
            // next ResumeCoroutines then ends it.
            coroutines.Add(coroutine);
            Step(coroutine);
        }

        private static void ResumeCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.done && (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy))
                {
                    coroutine.done = true;
                }
                if (!coroutine.done && frameCount >= coroutine.resumeFrame && time >= coroutine.resumeTime - 1e-6)
                {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.done);
        }

        // `yield return null` or a number waits for the next frame; WaitForSeconds for its time.
        private static void Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Exception in coroutine of " + coroutine.owner.GetType().Name + ": " + ex);
                coroutine.done = true;
                return;
            }
            coroutine.resumeFrame = frameCount + 1;
            // Any other yielded value, a Coroutine included, waits one frame; Unity waits for a
            // yielded coroutine to finish.
            WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
            coroutine.resumeTime = wait == null ? 0 : time + wait.seconds;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj) destroyQueue.Add(obj);
        }

        private static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (!obj) continue;
                if (obj is GameObject gameObject)
                {
                    SendOnDestroy(gameObject);
                    gameObject.transform.parent?.transform.children.Remove(gameObject.transform);
                    MarkDestroyed(gameObject);
                }
                else if (obj is Component component)
                {
                    if (component.awoken) Call(component, "OnDestroy");
                    component.gameObject.components.Remove(component);
                    component.destroyed = true;
                }
                else
                {
                    obj.destroyed = true;
                }
            }
            objects.RemoveAll(gameObject => gameObject.destroyed);
        }

        private static void SendOnDestroy(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.Where(component => component.awoken).ToList())
            {
                Call(component, "OnDestroy");
            }
            foreach (Transform child in gameObject.transform)
            {
                SendOnDestroy(child.gameObject);
            }
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform)
            {
                MarkDestroyed(child.gameObject);
            }
            foreach (Component component in gameObject.components)
            {
                component.destroyed = true;
            }
            gameObject.destroyed = true;
        }
    }
}
