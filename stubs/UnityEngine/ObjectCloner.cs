// Stand-in for the Unity engine: the copy that Object.Instantiate makes. A GameObject is copied with its
// components and children; the copy's fields that point inside the original point at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject result = null;
            StandInEngine.BuildThenActivate(() =>
            {
                result = CopyHierarchy(source, copies);
                result.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in copies)
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, copies);
                    }
                }
                result.transform.SetParent(parent, false);
                if (placed)
                {
                    result.transform.position = position;
                    result.transform.rotation = rotation;
                }
                return new[] { result };
            });
            return copies[original];
        }

        /// <summary>New objects (in the scene of new objects) with the same components, not yet filled.</summary>
        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copies.Add(source, copy);
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            Transform sourceTransform = source.transform;
            Transform copyTransform = copy.transform;
            copyTransform.localPosition = sourceTransform.localPosition;
            copyTransform.localRotation = sourceTransform.localRotation;
            copyTransform.localScale = sourceTransform.localScale;
            if (sourceTransform is RectTransform sourceRect)
            {
                ((RectTransform)copyTransform).sizeDelta = sourceRect.sizeDelta;
            }
            copies.Add(sourceTransform, copyTransform);
            foreach (Component component in source.components)
            {
                if (!(component is Transform) && !component.destroyed)
                {
                    Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                    componentCopy.gameObject = copy;
                    copy.components.Add(componentCopy);
                    copies.Add(component, componentCopy);
                }
            }
            foreach (Transform child in sourceTransform.children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, copies);
                childCopy.transform.SetParent(copyTransform, false);
            }
            return copy;
        }

        /// <summary>The game's classes give their serialized fields (public or [SerializeField]); the engine's own components give all their state.</summary>
        private static void CopyFields(Object source, Object copy, Dictionary<Object, Object> copies)
        {
            if (source is Behaviour behaviour)
            {
                ((Behaviour)copy).enabled = behaviour.enabled;
            }
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(ScriptableObject) && type != typeof(Object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (engineType ? !typeof(Delegate).IsAssignableFrom(field.FieldType) : IsSerialized(field))
                    {
                        field.SetValue(copy, CopyValue(field.GetValue(source), copies, engineType, 0));
                    }
                }
            }
        }

        /// <summary>A new instance through its constructor with no parameter, or with none run if it has no such constructor.</summary>
        private static object NewInstance(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
        }

        private static bool IsSerialized(FieldInfo field)
        {
            return !field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializable(field.FieldType);
        }

        private static bool IsSerializable(Type type)
        {
            // Unlike Unity, whose serializer skips fields of nested containers such as jagged or
            // multidimensional arrays and lists of lists, this stub accepts arrays and lists
            // nested to any depth, so such fields are copied here.
            if (type.IsArray)
            {
                return IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || IsEngineType(type) || IsGameSerializable(type);
        }

        private static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(type);
        }

        /// <summary>A [Serializable] class or struct of the game (not of the framework).</summary>
        private static bool IsGameSerializable(Type type)
        {
            return type.IsSerializable && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(Object).Assembly
                && (type.Namespace == null || !type.Namespace.StartsWith("System"));
        }

        /// <summary>Objects inside the original become their copies; arrays, lists and serializable classes are copied by value.</summary>
        private static object CopyValue(object value, Dictionary<Object, Object> copies, bool engineType, int depth)
        {
            // In this stub a null value stays null in the copy. Unity's serializer cannot store
            // null for a serialized field of a serializable class, array or list, so there the
            // copy gets a new empty instance instead.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || depth > MaxDepth)
            {
                return value;
            }
            if (value is Object engineObject)
            {
                return copies.TryGetValue(engineObject, out Object copy) ? copy : engineObject;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), copies, engineType, depth + 1), i);
                }
                return arrayCopy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    listCopy.Add(CopyValue(item, copies, engineType, depth + 1));
                }
                return listCopy;
            }
            if (value is IDictionary dictionary && engineType)
            {
                IDictionary dictionaryCopy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    dictionaryCopy.Add(entry.Key, CopyValue(entry.Value, copies, engineType, depth + 1));
                }
                return dictionaryCopy;
            }
            if (IsGameSerializable(type))
            {
                object copy = NewInstance(type);
                for (Type current = type; current != null && current != typeof(object) && current != typeof(ValueType); current = current.BaseType)
                {
                    foreach (FieldInfo field in current.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (IsSerialized(field))
                        {
                            field.SetValue(copy, CopyValue(field.GetValue(value), copies, false, depth + 1));
                        }
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
