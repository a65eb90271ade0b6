// Stand-in for the Unity engine: the player loop that the launcher and the tests drive
// (messages to behaviours, coroutines, end-of-frame destruction, scene and bundle loading).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandInEngine
    {
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Dictionary<string, Object>> bundleAssets = new Dictionary<string, Dictionary<string, Object>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData activeScene;
        internal static SceneData DontDestroyScene;
        private static SceneData buildingScene;
        private static bool buildingAsset;
        // While above zero, Awake and OnEnable wait (a scene or a copy being built).
        private static int suspended;
        private static float fixedTime;

        /// <summary>Raised with the scene name each time the game asks for a scene.</summary>
        public static event Action<string> SceneRequested;

        static StandInEngine()
        {
            Reset();
        }

        internal static SceneData SceneForNewObjects
        {
            get { return buildingAsset ? null : buildingScene ?? activeScene; }
        }

        /// <summary>Runs the builder when the scene of that name is loaded; what it creates belongs to the scene.</summary>
        public static void AddSceneBuilder(string sceneName, Action builder)
        {
            sceneBuilders[sceneName] = builder;
        }

        /// <summary>Builds an asset (a template, as a bundle holds): the objects created meanwhile are in no scene and get no message.</summary>
        public static T CreateAsset<T>(Func<T> build) where T : Object
        {
            buildingAsset = true;
            try
            {
                return build();
            }
            finally
            {
                buildingAsset = false;
            }
        }

        /// <summary>Puts an asset into the bundle of that name, for AssetBundle.LoadAsset.</summary>
        public static void AddBundleAsset(string bundleName, string assetName, Object asset)
        {
            if (!bundleAssets.TryGetValue(bundleName, out Dictionary<string, Object> assets))
            {
                assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
                bundleAssets.Add(bundleName, assets);
            }
            assets[assetName] = asset;
        }

        internal static Dictionary<string, Object> GetBundleAssets(string bundleName)
        {
            return bundleAssets.TryGetValue(bundleName, out Dictionary<string, Object> assets) ? assets : new Dictionary<string, Object>();
        }

        /// <summary>Forgets every object, scene, builder, asset, time and input state: a fresh world.</summary>
        public static void Reset()
        {
            foreach (SceneData scene in loadedScenes)
            {
                foreach (GameObject root in scene.roots)
                {
                    MarkDestroyed(root);
                }
                scene.isLoaded = false;
            }
            loadedScenes.Clear();
            sceneBuilders.Clear();
            bundleAssets.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            operations.Clear();
            SceneRequested = null;
            suspended = 0;
            fixedTime = 0f;
            buildingScene = null;
            buildingAsset = false;
            DontDestroyScene = new SceneData("DontDestroyOnLoad");
            activeScene = new SceneData("Untitled");
            loadedScenes.Add(activeScene);
            loadedScenes.Add(DontDestroyScene);
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Cursor.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
        }

        /// <summary>One frame: Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destruction, loading.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.BeginFrame(deltaTime);
            foreach (Behaviour behaviour in LiveBehaviours())
            {
                if (!behaviour.started && behaviour.awoken && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    if (SendMessage(behaviour, "Start") is IEnumerator routine && behaviour is MonoBehaviour owner)
                    {
                        StartCoroutine(owner, routine);
                    }
                }
            }
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendToStarted("FixedUpdate");
                Time.deltaTime = deltaTime * Time.timeScale;
            }
            SendToStarted("Update");
            ResumeCoroutines(false);
            SendToStarted("LateUpdate");
            ResumeCoroutines(true);
            // Queued destructions run only after the end-of-frame routines, so a WaitForEndOfFrame
            // routine still sees objects destroyed this frame, which Unity would already have
            // removed before rendering; the loop repeats because OnDestroy may queue more.
            while (destroyQueue.Count > 0)
            {
                Object[] targets = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object target in targets)
                {
                    DestroyNow(target);
                }
            }
            AdvanceOperations();
            Input.EndFrame();
        }

        private static void SendToStarted(string message)
        {
            foreach (Behaviour behaviour in LiveBehaviours())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    SendMessage(behaviour, message);
                }
            }
        }

        private static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> result = new List<Behaviour>();
            foreach (SceneData scene in loadedScenes.ToArray())
            {
                foreach (GameObject root in scene.roots.ToArray())
                {
                    result.AddRange(root.GetComponentsInChildren<Behaviour>());
                }
            }
            return result;
        }

        /// <summary>Live objects of that type (or components on active objects), in scene order.</summary>
        internal static IEnumerable<Object> FindLiveObjects(Type type)
        {
            foreach (SceneData scene in loadedScenes.ToArray())
            {
                foreach (GameObject root in scene.roots.ToArray())
                {
                    if (type == typeof(GameObject) || type == typeof(Object))
                    {
                        foreach (Transform found in root.GetComponentsInChildren<Transform>())
                        {
                            yield return found.gameObject;
                        }
                    }
                    if (type != typeof(GameObject))
                    {
                        foreach (Component found in root.GetComponentsInChildren<Component>())
                        {
                            if (type.IsInstanceOfType(found))
                            {
                                yield return found;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Calls the message (public or not, with no parameter) that the object's class declares; an exception is logged.</summary>
        internal static object SendMessage(Object target, string message)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type current = type; method == null && current != null && current != typeof(Object); current = current.BaseType)
                {
                    method = current.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                messages.Add((type, message), method);
            }
            try
            {
                return method?.Invoke(target, null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
                return null;
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is Behaviour behaviour && suspended == 0 && component.gameObject.IsLive && component.gameObject.activeInHierarchy)
            {
                AwakeAndEnable(behaviour);
            }
        }

        internal static void BehaviourEnabledChanged(Behaviour behaviour)
        {
            if (suspended > 0 || !behaviour.gameObject.IsLive)
            {
                return;
            }
            if (behaviour.isActiveAndEnabled)
            {
                AwakeAndEnable(behaviour);
            }
            else if (behaviour.enableSent)
            {
                behaviour.enableSent = false;
                SendMessage(behaviour, "OnDisable");
            }
        }

        internal static void HierarchyActivityChanged(GameObject gameObject, bool wasActive)
        {
            bool active = gameObject.activeInHierarchy;
            if (suspended > 0 || !gameObject.IsLive || active == wasActive)
            {
                return;
            }
            if (active)
            {
                Activate(gameObject);
            }
            else
            {
                Deactivate(gameObject);
            }
        }

        /// <summary>Awake (once) and OnEnable on the behaviours of an active live object and of its children.</summary>
        internal static void Activate(GameObject gameObject)
        {
            if (!gameObject.IsLive || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    AwakeAndEnable(behaviour);
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        private static void AwakeAndEnable(Behaviour behaviour)
        {
            if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                SendMessage(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enableSent && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.enableSent = true;
                SendMessage(behaviour, "OnEnable");
            }
        }

        private static void Deactivate(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is Behaviour behaviour && behaviour.enableSent)
                {
                    behaviour.enableSent = false;
                    SendMessage(behaviour, "OnDisable");
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        /// <summary>Runs with Awake and OnEnable held back, then sends them to what is active under the roots.</summary>
        internal static void BuildThenActivate(Func<IEnumerable<GameObject>> build)
        {
            suspended++;
            IEnumerable<GameObject> roots;
            try
            {
                roots = build();
            }
            finally
            {
                suspended--;
            }
            if (suspended == 0)
            {
                foreach (GameObject root in roots)
                {
                    Activate(root);
                }
            }
        }

        internal static void QueueDestroy(Object target)
        {
            if (!destroyQueue.Contains(target))
            {
                destroyQueue.Add(target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is GameObject gameObject)
            {
                if (gameObject.IsLive && gameObject.activeInHierarchy)
                {
                    Deactivate(gameObject);
                }
                SendDestroy(gameObject);
                Transform parent = gameObject.transform.parent;
                if (parent != null)
                {
                    parent.children.Remove(gameObject.transform);
                }
                else if (gameObject.sceneData != null)
                {
                    gameObject.sceneData.roots.Remove(gameObject);
                }
                MarkDestroyed(gameObject);
            }
            else if (target is Component component && !(target is Transform))
            {
                if (component is Behaviour behaviour)
                {
                    if (behaviour.enableSent)
                    {
                        behaviour.enableSent = false;
                        SendMessage(behaviour, "OnDisable");
                    }
                    if (behaviour.awoken)
                    {
                        SendMessage(behaviour, "OnDestroy");
                    }
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else if (!(target is Component))
            {
                target.destroyed = true;
            }
        }

        private static void SendDestroy(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is Behaviour behaviour && behaviour.awoken)
                {
                    SendMessage(behaviour, "OnDestroy");
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                SendDestroy(child.gameObject);
            }
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            foreach (Component component in gameObject.components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in gameObject.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>Resumes the routines waiting for the next frame, or those waiting for the end of the frame.</summary>
        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutine.done = true;
                }
                else if ((coroutine.waitingFor is WaitForEndOfFrame) == endOfFrame && (endOfFrame || coroutine.lastStep < Time.frameCount))
                {
                    Step(coroutine);
                }
                if (coroutine.done)
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        private static void Step(Coroutine coroutine)
        {
            coroutine.lastStep = Time.frameCount;
            while (coroutine.stack.Count > 0)
            {
                IEnumerator routine = coroutine.stack.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    break;
                }
                if (!more)
                {
                    coroutine.stack.Pop();
                }
                else if (routine.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                }
                else
                {
                    // Unity waits for time, a fixed step or an operation according to the yielded
                    // object; here only an IEnumerator (run as a nested routine) and
                    // WaitForEndOfFrame are told apart, and any other value resumes the routine at
                    // the next frame's step after Update.
                    coroutine.waitingFor = routine.Current;
                    return;
                }
            }
            coroutine.done = true;
        }

        internal static void AddOperation(AsyncOperation operation)
        {
            operations.Add(operation);
        }

        /// <summary>Completes the pending operations in order; a scene load whose activation is not allowed waits at 0.9 and holds back the scene loads after it.</summary>
        private static void AdvanceOperations()
        {
            bool sceneLoadWaiting = false;
            foreach (AsyncOperation operation in operations.ToArray())
            {
                if (operation.waitsForActivation)
                {
                    if (sceneLoadWaiting)
                    {
                        continue;
                    }
                    if (!operation.allowSceneActivation)
                    {
                        operation.progress = 0.9f;
                        sceneLoadWaiting = true;
                        continue;
                    }
                }
                operations.Remove(operation);
                operation.complete?.Invoke();
                operation.progress = 1f;
                operation.isDone = true;
            }
        }

        /// <summary>The name a builder was added under, whatever its case (a placeholder bundle names its scene in lower case), else the name asked for.</summary>
        internal static string SceneName(string sceneName)
        {
            foreach (string builderName in sceneBuilders.Keys)
            {
                if (string.Equals(builderName, sceneName, StringComparison.OrdinalIgnoreCase))
                {
                    return builderName;
                }
            }
            return sceneName;
        }

        internal static void RequestScene(string sceneName)
        {
            SceneRequested?.Invoke(sceneName);
        }

        /// <summary>Loads the scene now: its builder runs (or it stays empty), then its objects awake.</summary>
        internal static void LoadSceneNow(string sceneName, LoadSceneMode mode)
        {
            SceneData scene = new SceneData(SceneName(sceneName));
            SceneData[] previous = loadedScenes.ToArray();
            loadedScenes.Insert(loadedScenes.IndexOf(DontDestroyScene), scene);
            if (mode == LoadSceneMode.Single)
            {
                activeScene = scene;
                foreach (SceneData other in previous)
                {
                    if (other != DontDestroyScene)
                    {
                        UnloadSceneNow(other);
                    }
                }
            }
            BuildThenActivate(() =>
            {
                if (sceneBuilders.TryGetValue(sceneName, out Action builder))
                {
                    buildingScene = scene;
                    try
                    {
                        builder();
                    }
                    finally
                    {
                        buildingScene = null;
                    }
                }
                scene.isLoaded = true;
                return scene.roots.ToArray();
            });
        }

        internal static void UnloadSceneNow(SceneData scene)
        {
            foreach (GameObject root in scene.roots.ToArray())
            {
                DestroyNow(root);
            }
            scene.isLoaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene)
            {
                activeScene = loadedScenes[0];
            }
        }
    }
}
