// Stand-in for the engine's object model: no part of the game. Objects, components and their life
// (Awake, destroy, instantiate, find) as the engine runs them for the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        // A destroyed object compares equal to null
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = (object)a == null || a.destroyed;
            bool bGone = (object)b == null || b.destroyed;
            return aGone || bGone ? aGone == bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        // Takes effect at the end of the frame
        public static void Destroy(Object obj)
        {
            Engine.destroys.Add(obj);
        }

        // The first component of type T on a live object
        public static T FindObjectOfType<T>() where T : Component
        {
            foreach (var go in Engine.objects)
            {
                var found = go.activeInHierarchy ? go.GetComponent<T>() : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Clones original's object with its components and children, active at position, and
        // returns the clone's counterpart of original
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            var clone = Clone(source, null, copies);
            clone.name = source.name + "(Clone)";
            // The clone is always made active here, while Unity keeps the original's active state,
            // so an inactive template gives an inactive clone there.
            clone.SetActive(true);
            clone.transform.position = position;
            return copies[original];
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var clone = new GameObject(source.name);
            clone.layer = source.layer;
            clone.activeSelf = source.activeSelf;
            clone.transform.parent = parent;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            copies[source] = clone;
            copies[source.transform] = clone.transform;
            foreach (var component in source.components)
            {
                if (!(component is Transform))
                {
                    copies[component] = clone.Add(component.GetType(), component);
                }
            }
            foreach (var child in source.transform.children)
            {
                Clone(child.gameObject, clone.transform, copies);
            }
            return clone;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        // Joins the loaded scene
        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)Add(typeof(Transform), null);
            Engine.objects.Add(this);
        }

        // Counts only while it and all its parents are active
        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Add(typeof(T), null);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        // A new component: public lists start empty, or every field is copied from source (lists
        // copied, never shared); then Awake runs at once
        internal Component Add(Type type, Component source)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            for (var t = type; t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (source != null)
                    {
                        var value = field.GetValue(source);
                        // References are copied as they are, so a field naming an object inside
                        // the cloned hierarchy still names the original's; Unity points such
                        // fields at the clone's counterparts.
                        field.SetValue(component, value is IList ? Activator.CreateInstance(field.FieldType, value) : value);
                    }
                    else if (field.IsPublic && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
            components.Add(component);
            // Awake runs here at once even on an inactive object, and during Instantiate before
            // the position is set; Unity runs Awake only once the object is active.
            Engine.Call(component, "Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        internal bool isActiveAndEnabled { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        // Setting the parent keeps the world position
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                var world = position;
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                position = world;
            }
        }

        // World position: the parent's position plus the local one
        public Vector3 position
        {
            // Unlike Unity, the parent's scale is not applied, so a child of a parent with a
            // negative x scale is not mirrored to the other side.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        // Moves a root object in the scene's order
        public void SetSiblingIndex(int index)
        {
            Engine.objects.Remove(gameObject);
            Engine.objects.Insert(index, gameObject);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored here, so AddComponent adds no required component, as Unity does for
        /// this attribute.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class Header : Attribute
    {
        public Header(string header)
        {
        }
    }
}
