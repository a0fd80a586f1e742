// Does the host's part: BepInEx wakes the plug-in, then the game wakes its scene and item databases.
using System;
using System.Linq;
using BeeBomber;
using UnityEngine;

var plugin = new GameObject("BepInEx").AddComponent<ThingLoader>();

// The game's items are the names given on the command line, each with an ItemDrop and a recipe.
var items = args.Select(name => new GameObject(name)).ToList();
var recipes = items.Select(item => new Recipe { name = "Recipe_" + item.name, m_item = item.AddComponent<ItemDrop>() }).ToList();

var scene = new ZNetScene { m_prefabs = items.ToList() };
scene.Awake();
Console.WriteLine("Scene prefabs: " + string.Join(", ", scene.m_prefabs.Select(prefab => prefab.name)));

new ObjectDB { m_items = items.ToList(), m_recipes = recipes.ToList() }.Awake();

// Entering a world wakes a new database that copies the game's own, which was never woken.
var world = new ObjectDB();
world.Awake();
world.CopyOtherDB(new ObjectDB { m_items = items, m_recipes = recipes });
Console.WriteLine("World items: " + string.Join(", ", world.m_items.Select(item => item.name)));
foreach (var recipe in world.m_recipes.Where(recipe => recipe.m_resources != null))
{
    var requirements = recipe.m_resources.Select(r => $"{r.m_amount} (+{r.m_amountPerLevel} a level) {r.m_resItem.gameObject.name}");
    Console.WriteLine($"{recipe.name}: {recipe.m_amount} {recipe.m_item.gameObject.name} from " + string.Join(", ", requirements));
}

UnityEngine.Object.Destroy(plugin);
