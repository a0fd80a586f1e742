// Stand-in for the game's classes that the plug-in uses: its network scene, item database and recipes.
using System.Collections.Generic;
using UnityEngine;

public static class StringExtensions
{
    // FNV-1a: unlike string.GetHashCode, the same on every run.
    public static int GetStableHashCode(this string str)
    {
        var hash = unchecked((int)2166136261);
        foreach (var c in str) hash = unchecked((hash ^ c) * 16777619);
        return hash;
    }
}

public class ItemDrop : MonoBehaviour
{
}

public class Piece : MonoBehaviour
{
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount;
        public int m_amountPerLevel;
        public bool m_recover;
    }
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount;
    public bool m_enabled;
    public int m_minStationLevel;
    public Piece.Requirement[] m_resources;
}

public class ZNetScene : MonoBehaviour
{
    public List<GameObject> m_prefabs = new List<GameObject>();
    private readonly Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    public void Awake()
    {
        foreach (var prefab in m_prefabs) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    public GameObject GetPrefab(string name)
    {
        return m_namedPrefabs.GetValueOrDefault(name.GetStableHashCode());
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    private readonly Dictionary<int, GameObject> m_itemByHash = new Dictionary<int, GameObject>();

    public void Awake()
    {
        instance = this;
        UpdateItemHashes();
    }

    public void CopyOtherDB(ObjectDB other)
    {
        m_items = new List<GameObject>(other.m_items);
        m_recipes = new List<Recipe>(other.m_recipes);
        UpdateItemHashes();
    }

    public void UpdateItemHashes()
    {
        m_itemByHash.Clear();
        foreach (var item in m_items) m_itemByHash[item.name.GetStableHashCode()] = item;
    }

    public GameObject GetItemPrefab(string name)
    {
        return GetItemPrefab(name.GetStableHashCode());
    }

    public GameObject GetItemPrefab(int hash)
    {
        return m_itemByHash.GetValueOrDefault(hash);
    }
}
