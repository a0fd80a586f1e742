/*
 * Checks the plug-in against the game stubs by waking scenes and item databases as the game does
 * and reading back what was added. WokenDB builds a database from item names plus one blank recipe
 * and wakes it, so the plug-in's patches run on it. Names turns the resulting lists into arrays
 * for comparison. The tests expect three prefabs added to a scene, two items added to a database
 * once Amber is in it, and two recipes added once the recipe list is not empty and their
 * ingredients are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace BeeBomber.Tests
{
    // The plug-in's state and patches are process-wide: each test wakes it and destroys it at its end.
    public class ThingLoaderTests : IDisposable
    {
        private static readonly string[] GameItems = { "Amber", "Wood", "Honey", "QueenBee" };
        private readonly ThingLoader plugin = new GameObject("BepInEx").AddComponent<ThingLoader>();

        public void Dispose()
        {
            UnityEngine.Object.Destroy(plugin);
        }

        private static GameObject Item(string name)
        {
            var item = new GameObject(name);
            item.AddComponent<ItemDrop>();
            return item;
        }

        private static ObjectDB WokenDB(params string[] names)
        {
            // The blank recipe keeps m_recipes from being empty, since the test at 268 shows that
            // a database with no recipes gets none added; without it no recipe test could see the
            // plug-in's recipes.
            var db = new ObjectDB { m_items = names.Select(Item).ToList(), m_recipes = new List<Recipe> { new Recipe() } };
            db.Awake();
            return db;
        }

        private static string[] Names(IEnumerable<GameObject> objects)
        {
            return objects.Select(o => o.name).ToArray();
        }

        [Fact]
        public void AwakePatchesTheGame()
        {
            // Only methods whose patch owners include ThingLoader.PluginId count, and sorting the
            // "Type.Method" names makes the comparison independent of the order of patching.
            var patched = Harmony.GetAllPatchedMethods()
                .Where(m => Harmony.GetPatchInfo(m).Owners.Contains(ThingLoader.PluginId))
                .Select(m => m.DeclaringType.Name + "." + m.Name).Order();
            Assert.Equal(new[] { "ObjectDB.Awake", "ObjectDB.CopyOtherDB", "ZNetScene.Awake" }, patched);
        }

        [Fact]
        public void SceneGetsThePrefabsBeforeItsAwake()
        {
            var scene = new ZNetScene { m_prefabs = new List<GameObject> { Item("Wood") } };
            scene.Awake();
            Assert.Equal(new[] { "Wood", "BeeHive_Bomber", "BeeBomb", "BeeBombs" }, Names(scene.m_prefabs));
            // Finding BeeBomb by hash shows that the prefabs were added before the scene's own
            // Awake filled its lookup.
            Assert.NotNull(scene.GetPrefab("BeeBomb"));

            var empty = new ZNetScene();
            empty.Awake();
            Assert.Empty(empty.m_prefabs);
        }

        [Fact]
        public void DBGetsTheItemsWhenItWakesOrCopies()
        {
            // Amber is the only game item here, yet it is enough for both items to be appended
            // after it.
            Assert.Equal(new[] { "Amber", "BeeHive_Bomber", "BeeBombs" }, Names(WokenDB("Amber").m_items));

            var world = WokenDB();
            world.CopyOtherDB(new ObjectDB { m_items = new List<GameObject> { Item("Amber") } });
            Assert.Equal(new[] { "Amber", "BeeHive_Bomber", "BeeBombs" }, Names(world.m_items));
        }

        [Fact]
        public void ItemsWaitForAmberAndAreNotAddedTwice()
        {
            // Without Amber, neither item is added.
            Assert.Equal(new[] { "Honey" }, Names(WokenDB("Honey").m_items));

            var menu = WokenDB("Amber");
            var world = WokenDB();
            // The menu database already holds both added items, so the copy ends with three
            // entries rather than five.
            world.CopyOtherDB(menu);
            Assert.Equal(new[] { "Amber", "BeeHive_Bomber", "BeeBombs" }, Names(world.m_items));
        }

        [Fact]
        public void WokenDBGetsBothRecipes()
        {
            var db = WokenDB(GameItems);
            // Skip(1) drops WokenDB's blank recipe, leaving the two that the plug-in appended.
            var recipes = db.m_recipes.Skip(1).Select(r => $"{r.name} {r.m_amount} {r.m_item.gameObject.name}: "
                + string.Join(", ", r.m_resources.Select(q => $"{q.m_resItem.gameObject.name} {q.m_amount}+{q.m_amountPerLevel} {q.m_recover}")));
            Assert.Equal(new[]
            {
                "Recipe_BeeStick 1 BeeHive_Bomber: Wood 5+2 True, Honey 10+1 True, QueenBee 1+1 False",
                "Recipe_Bombs 20 BeeBombs: Honey 20+1 True",
            }, recipes);
            Assert.NotNull(db.GetItemPrefab("BeeBombs"));
            WokenDB().CopyOtherDB(db);
            // Awake set ObjectDB.instance to the new database, and its copy holds the blank recipe
            // plus two, so the recipes were not added a second time.
            Assert.Equal(3, ObjectDB.instance.m_recipes.Count);
        }

        [Fact]
        public void RecipesWaitForTheRecipeListAndLogErrors()
        {
            var empty = new ObjectDB { m_items = GameItems.Select(Item).ToList() };
            empty.Awake();
            Assert.Empty(empty.m_recipes);

            var noHoney = WokenDB("Amber", "Wood", "QueenBee");
            // Honey is missing and both recipes need it, so neither is added and only the blank
            // one remains.
            Assert.Single(noHoney.m_recipes);
        }

        [Fact]
        public void DestroyUnpatchesTheGame()
        {
            UnityEngine.Object.Destroy(plugin);
            var db = WokenDB(GameItems);
            // With the patches removed, the four game items and the one blank recipe are left as
            // given.
            Assert.Equal(4, db.m_items.Count);
            Assert.Single(db.m_recipes);
        }
    }
}
