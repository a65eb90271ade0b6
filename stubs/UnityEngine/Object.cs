// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object
// (name, instance id, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType(s), null test).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        private readonly int instanceId = ++nextInstanceId;
        private string objectName = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component component ? component.gameObject.name : objectName; }
            set
            {
                if (this is Component component)
                {
                    component.gameObject.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object otherObject ? this == otherObject : other == null && this == null;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static implicit operator bool(Object target)
        {
            return target != null;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed;
            bool yNull = (object)y == null || y.destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, true, position, rotation);
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object target)
        {
            if (target != null)
            {
                StandInEngine.QueueDestroy(target);
            }
        }

        public static void DestroyImmediate(Object target)
        {
            if (target != null)
            {
                StandInEngine.DestroyNow(target);
            }
        }

        /// <summary>Moves the root of the object into the scene that no load unloads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject != null)
            {
                // Unlike Unity, which warns and leaves a child object in place, this stub moves
                // the whole root hierarchy of a non-root object into the scene that survives
                // loads.
                Transform root = gameObject.transform.root;
                root.SetParent(null, true);
                root.gameObject.MoveToScene(StandInEngine.DontDestroyScene);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object found in StandInEngine.FindLiveObjects(typeof(T)))
            {
                return (T)found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object found in StandInEngine.FindLiveObjects(typeof(T)))
            {
                result.Add((T)found);
            }
            return result.ToArray();
        }
    }
}
