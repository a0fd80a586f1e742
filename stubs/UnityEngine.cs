// Stand-in for the Unity engine: objects, components and asset bundles, with no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for Unity with reflection: messages such as Awake are invoked by name on the
    /// receiving object alone.
    /// </summary>
    public class Object
    {
        public string name { get; set; }

        public static void Destroy(Object obj)
        {
            // Unlike Unity, which also destroys the object and messages each component of a
            // GameObject, this only calls OnDestroy on obj itself.
            obj.SendMessage("OnDestroy");
        }

        // Unity calls its messages, such as Awake, whatever their access.
        internal void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Unlike Unity, a GameObject here starts with no Transform.
        /// </summary>
        public GameObject()
        {
        }

        public GameObject(string name)
        {
            this.name = name;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            component.SendMessage("Awake");
            return component;
        }
    }

    // Reads a bundle written as text: a line an asset, giving its name, type and components.
    public class AssetBundle
    {
        private string[][] assets;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var lines = new StreamReader(stream).ReadToEnd().Split('\n');
            return new AssetBundle { assets = lines.Select(line => line.Split(' ')).ToArray() };
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset<Object>(name);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            var asset = assets.FirstOrDefault(a => a[0] == name);
            if (asset == null) return null;

            var loaded = (Object)Activator.CreateInstance(Type.GetType(asset[1], true));
            loaded.name = name;
            foreach (var component in asset.Skip(2)) ((GameObject)loaded).AddComponent(Type.GetType(component, true));
            return loaded as T;
        }

        // Lets the bundle's data go and keeps loaded assets, as Unload(false) does, the only call made.
        public void Unload(bool unloadAllLoadedObjects)
        {
            assets = null;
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
