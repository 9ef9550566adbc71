// Stand-in for the Unity engine, which can't be had here: objects, components and the transform,
// with only the members that the scripts and the start call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        private bool m_Destroyed;

        public static void Destroy(Object obj)
        {
            obj.m_Destroyed = true;
        }

        /// <summary>
        /// False for null or destroyed, as in Unity.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return obj != null && !obj.m_Destroyed;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> m_Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public string name { get; private set; }

        public Transform transform { get; private set; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            m_Components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Calls the named method, private or public, on each component; as in Unity, an exception
        /// that it throws is logged and the next component still gets the message.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var component in m_Components)
            {
                var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                try
                {
                    method?.Invoke(component, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.Log(e.InnerException);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; } = new Quaternion(0, 0, 0, 1);

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
