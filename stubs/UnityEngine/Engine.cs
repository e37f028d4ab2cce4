// Stand-in for the Unity engine: the host's side. It loads scenes registered by name, runs frames of
// game time (messages, invokes, coroutines, deferred destroys), passes on input and pointer events,
// and lists the screen as text. There is no renderer: the screen is what a player would see, in words.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int suspended;
        internal static int frameCount;
        static string pendingScene;
        internal static bool quitRequested;

        /// <summary>True once Application.Quit has run: the host stops.</summary>
        public static bool hasQuit { get; private set; }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        /// <summary>Destroys everything, kept objects too, and sets game time back to zero.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) destroyNow(go);
            objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear();
            pendingScene = null; quitRequested = false; hasQuit = false;
            Time.time = 0f; frameCount = 0;
            Input.Clear();
            Screen.width = 1920; Screen.height = 1080; Screen.fullScreen = true;
        }

        /// <summary>Loads a scene now: every root not kept is destroyed, the builder runs, then the
        /// new objects wake in creation order.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) destroyNow(go);
            int first = objects.Count;
            suspended++;
            scenes[name]();
            suspended--;
            foreach (GameObject go in objects.Skip(first).ToList())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList())
                    {
                        if (!behaviour.awoken && go.activeInHierarchy) awake(behaviour);
                    }
                }
            }
        }

        internal static void SceneRequested(string name) { pendingScene = name; }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, due invokes, coroutines, then the end of
        /// the frame (destroys, a requested scene load, quitting).</summary>
        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = frameTime;
            Time.time += frameTime;
            send("Start", b => !b.started, b => b.started = true);
            send("FixedUpdate", null, null);
            send("Update", null, null);
            foreach (Tuple<MonoBehaviour, string, float> invoke in invokes.Where(i => i.Item3 <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.Item1.destroyed) call(invoke.Item1, invoke.Item2);
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.done && coroutine.steppedFrame < frameCount && coroutine.resumeAt <= Time.time) coroutine.step();
            }
            coroutines.RemoveAll(c => c.done || c.stopped);
            Input.EndFrame();
            foreach (Object obj in destroyQueue.ToList()) destroyNow(obj);
            destroyQueue.Clear();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
            if (quitRequested && !hasQuit)
            {
                hasQuit = true;
                foreach (MonoBehaviour behaviour in activeBehaviours()) call(behaviour, "OnApplicationQuit");
            }
        }

        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void Wait(float seconds)
        {
            float until = Time.time + seconds;
            while (Time.time < until - frameTime / 2 && !hasQuit) Frame();
        }

        /// <summary>Awake behaviours on active objects, the newest object first (as Unity tends to
        /// run them when no execution order is set).</summary>
        static IEnumerable<MonoBehaviour> activeBehaviours()
        {
            return objects.Where(o => o.activeInHierarchy && !o.destroyed).Reverse().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.awoken && !b.destroyed).ToList();
        }

        static void send(string message, Func<MonoBehaviour, bool> filter, Action<MonoBehaviour> before)
        {
            foreach (MonoBehaviour behaviour in activeBehaviours())
            {
                if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy || (filter != null && !filter(behaviour))) continue;
                if (before != null) before(behaviour);
                call(behaviour, message);
            }
        }

        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static void call(MonoBehaviour behaviour, string message)
        {
            string key = behaviour.GetType().FullName + "." + message;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(behaviour, null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        internal static void awake(MonoBehaviour behaviour)
        {
            if (behaviour.destroyed) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                call(behaviour, "Awake");
            }
            if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy) call(behaviour, "OnEnable");
        }

        internal static void activeChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now && suspended == 0) activate(go);
            if (was && !now)
            {
                foreach (Coroutine coroutine in coroutines.Where(c => !c.owner.gameObject.activeInHierarchy)) coroutine.stopped = true;
            }
        }

        internal static void activate(GameObject go)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (go.activeInHierarchy) awake(behaviour);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeInHierarchy) activate(child.gameObject);
            }
        }

        static void destroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component component = (Component)obj;
                component.destroyed = true;
                component.owner.components.Remove(component);
                if (component is MonoBehaviour behaviour && behaviour.awoken) call(behaviour, "OnDestroy");
                return;
            }
            foreach (Transform child in go.transform.children.ToList()) destroyNow(child.gameObject);
            foreach (Component component in go.components)
            {
                component.destroyed = true;
                if (component is MonoBehaviour behaviour && behaviour.awoken) call(behaviour, "OnDestroy");
            }
            go.destroyed = true;
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
            foreach (Coroutine coroutine in coroutines.Where(c => c.owner.gameObject == (object)go)) coroutine.stopped = true;
        }

        /// <summary>Active objects in drawing order: roots by their canvas's sorting order, then
        /// depth first; a later one is drawn over an earlier one.</summary>
        static List<GameObject> drawOrder()
        {
            List<GameObject> order = new List<GameObject>();
            IEnumerable<GameObject> roots = objects.Where(o => o.transform.parent == null)
                .OrderBy(o => o.GetComponent<Canvas>() == null ? 0 : o.GetComponent<Canvas>().sortingOrder);
            foreach (GameObject root in roots) collect(root, order);
            return order;
        }

        static void collect(GameObject go, List<GameObject> order)
        {
            if (!go.activeSelf) return;
            order.Add(go);
            foreach (Transform child in go.transform.children) collect(child.gameObject, order);
        }

        /// <summary>The first active object of that name in drawing order, or null.</summary>
        public static GameObject Find(string name)
        {
            return drawOrder().FirstOrDefault(o => o.name == name);
        }

        /// <summary>What a pointer over the object hits: a stretched raycast target drawn over it
        /// covers it.</summary>
        static GameObject hit(GameObject target)
        {
            List<GameObject> order = drawOrder();
            for (int i = order.Count - 1; i > order.IndexOf(target); i--)
            {
                Graphic graphic = order[i].GetComponent<Graphic>();
                RectTransform rect = (RectTransform)order[i].transform;
                if (graphic != null && graphic.raycastTarget && rect.anchorMin == Vector2.zero && rect.anchorMax == Vector2.one) return order[i];
            }
            return target;
        }

        static bool dispatch<T>(GameObject target, Vector2 point, Action<T, PointerEventData> handle)
        {
            target = hit(target);
            foreach (ICanvasRaycastFilter filter in target.GetComponents<ICanvasRaycastFilter>())
            {
                if (!filter.IsRaycastLocationValid(point, null)) return false;
            }
            PointerEventData data = new PointerEventData { position = point };
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                List<T> handlers = t.gameObject.GetComponents<T>().ToList();
                if (handlers.Count == 0) continue;
                foreach (T handler in handlers)
                {
                    try { handle(handler, data); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
                return true;
            }
            return false;
        }

        /// <summary>Clicks the object at a screen point (its own position when none is given); returns
        /// whether a handler took the click.</summary>
        public static bool Click(GameObject target, Vector2? point = null)
        {
            return dispatch<IPointerClickHandler>(target, point ?? (Vector2)target.transform.position, (h, d) => h.OnPointerClick(d));
        }

        public static bool Enter(GameObject target)
        {
            return dispatch<IPointerEnterHandler>(target, target.transform.position, (h, d) => h.OnPointerEnter(d));
        }

        public static bool Exit(GameObject target)
        {
            return dispatch<IPointerExitHandler>(target, target.transform.position, (h, d) => h.OnPointerExit(d));
        }

        /// <summary>The screen as text: active objects not under a CanvasGroup at alpha 0, with their
        /// text (and its font), the name of their image's sprite, a slider's value, or what an audio source
        /// plays and at what volume.</summary>
        public static string ScreenText()
        {
            StringBuilder text = new StringBuilder();
            foreach (GameObject root in drawOrder().Where(o => o.transform.parent == null)) list(root, "", text);
            return text.ToString();
        }

        /// <summary>One line an object, named by its path below its root.</summary>
        static void list(GameObject go, string path, StringBuilder text)
        {
            if (!go.activeSelf) return;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f) return;
            TMPro.TextMeshProUGUI label = go.GetComponent<TMPro.TextMeshProUGUI>();
            Image image = go.GetComponent<Image>();
            AudioSource source = go.GetComponent<AudioSource>();
            if (label != null && label.color.a > 0f && !string.IsNullOrEmpty(label.text)) text.AppendLine(path + go.name + ": " + label.text + (label.font == null ? "" : " (" + label.font.name + ")"));
            else if (image != null && image.color.a > 0f) text.AppendLine(path + go.name + " [" + (image.sprite == null ? "" : image.sprite.name) + "]");
            else if (source != null && source.isPlaying) text.AppendLine(path + go.name + " plays " + source.lastPlayed.name + " (" + source.volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ")");
            else if (go.GetComponent<Slider>() != null) text.AppendLine(path + go.name + " = " + go.GetComponent<Slider>().value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            string below = go.transform.parent == null ? "" : path + go.name + "/";
            foreach (Transform child in go.transform.children) list(child.gameObject, below, text);
        }
    }
}
