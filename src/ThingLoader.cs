/*
 * Loads the mod's prefabs and recipe objects from an embedded asset bundle when the plugin starts,
 * then uses Harmony patches to add them to the game's scene prefab list and its item and recipe
 * database. The ZNetScene patch adds the three prefabs, and the ObjectDB patches register the
 * stick and ammo items and then the two recipes. The static fields carry the loaded assets from
 * LoadAssets to the patch callbacks, so loading must finish before any patch runs.
 */
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace BeeBomber
{
    [BepInPlugin(PluginId, "BeeBomber", "0.0.2")]
    public class ThingLoader : BaseUnityPlugin
    {
        public const string PluginId = "BeeBomber";

        /// <summary>
        /// Kept so OnDestroy can remove exactly the patches this plugin applied.
        /// </summary>
        private Harmony _harmony;
        /// <summary>
        /// Static because the Harmony patch classes and their callbacks are static and read these
        /// fields directly.
        /// </summary>
        private static GameObject bombstick;
        private static GameObject bombammo;
        private static GameObject bomb;
        private static UnityEngine.Object stickrecipe;
        private static UnityEngine.Object bombrecipe;

        /// <summary>
        /// Assets are loaded before patching so that no patched callback can see the asset fields
        /// still null.
        /// </summary>
        private void Awake()
        {
            LoadAssets();
            _harmony = Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly(), PluginId);
        }

        /// <summary>
        /// Does nothing unless the scene has a non-empty prefab list; the bomb prefab is added here
        /// but is never added to ObjectDB's item list.
        /// </summary>
        public static void TryRegisterFabs(ZNetScene zNetScene)
        {
            if (zNetScene == null || zNetScene.m_prefabs == null || zNetScene.m_prefabs.Count <= 0) return;

            zNetScene.m_prefabs.Add(bombstick);
				zNetScene.m_prefabs.Add(bomb);
				zNetScene.m_prefabs.Add(bombammo);
        }

        private static AssetBundle GetAssetBundleFromResources(string filename)
        {
            var execAssembly = Assembly.GetExecutingAssembly();

            // Single throws if no manifest resource name, or more than one, ends with the given
            // filename.
            var resourceName = execAssembly.GetManifestResourceNames()
                .Single(str => str.EndsWith(filename));

            // The stream is disposed as soon as LoadFromStream returns.
            using (var stream = execAssembly.GetManifestResourceStream(resourceName))
            {
                return AssetBundle.LoadFromStream(stream);
            }
        }
        
        public static void LoadAssets()
        {
            var assets = GetAssetBundleFromResources("beehive_bomber");
            bombstick = assets.LoadAsset<GameObject>("BeeHive_Bomber");
            bombammo = assets.LoadAsset<GameObject>("BeeBombs");
				bomb = assets.LoadAsset<GameObject>("BeeBomb");
            stickrecipe = assets.LoadAsset("Recipe_BeeStick");
            bombrecipe = assets.LoadAsset("Recipe_Bombs");

            if (assets == null) return;
            // Unload(false) frees the bundle but leaves already loaded objects alive, so the
            // static fields stay usable.
            assets.Unload(false);
        }

        /// <summary>
        /// Returns early until ObjectDB has items and an Amber prefab; the stick's stable name hash
        /// keeps repeat calls from adding the items twice.
        /// </summary>
        public static void RegisterItems()
        {
            if (ObjectDB.instance.m_items.Count == 0 || ObjectDB.instance.GetItemPrefab("Amber") == null)
            {
                Debug.Log("Waiting for game to initialize before adding prefabs.");
                return;
            }

            var stick = bombstick.GetComponent<ItemDrop>();

            if (stick != null && ObjectDB.instance.GetItemPrefab(bombstick.name.GetStableHashCode()) == null)
            {
                Debug.Log("Loading ItemDrops For BeeStick and Ammo");

                ObjectDB.instance.m_items.Add(bombstick);
                ObjectDB.instance.m_items.Add(bombammo);
            }

            if (stick == null) Debug.Log("You BEE fuckin up, this kills me");
        }

        /// <summary>
        /// If the stick recipe is already listed, both recipes are assumed present and nothing is
        /// added; any exception is logged and not rethrown.
        /// </summary>
        public static void AddSomeRecipes()
{
    try
    {
        if (ObjectDB.instance.m_recipes.Count() == 0)
        {
            Debug.Log("Recipe database not ready for stuff, skipping initialization.");
            return;
        }

        if (ObjectDB.instance.m_recipes.Contains((Recipe)stickrecipe)) return;

        Debug.Log("Making Recipes");

        StickRecipe();
	    BombRecipe();

        // Called after adding recipes so that ObjectDB refreshes its item hash lookups.
        ObjectDB.instance.UpdateItemHashes();
    }
    catch (Exception exception)
    {
        Debug.Log(exception);
    }
}

        /// <summary>
        /// At level 1, crafting costs 5 Wood, 10 Honey and 1 QueenBee; with m_recover false, the
        /// QueenBee is not returned by the recipe's recovery. A missing ingredient prefab throws
        /// here, and AddSomeRecipes catches it.
        /// </summary>
        public static void StickRecipe()
		{
			GameObject Honey = ObjectDB.instance.GetItemPrefab("Honey");
			GameObject Queen = ObjectDB.instance.GetItemPrefab("QueenBee");
			GameObject Wood = ObjectDB.instance.GetItemPrefab("Wood");

			Recipe itemRecipeStick = (Recipe)stickrecipe;
			itemRecipeStick.name = "Recipe_BeeStick";
			itemRecipeStick.m_amount = 1;
			itemRecipeStick.m_minStationLevel = 1;
			itemRecipeStick.m_item = bombstick.GetComponent<ItemDrop>();
			itemRecipeStick.m_enabled = true;
			itemRecipeStick.m_resources = new Piece.Requirement[]
			{
				new Piece.Requirement
				{
					m_resItem = Wood.GetComponent<ItemDrop>(),
					m_amount = 5,
					m_amountPerLevel = 2,
					m_recover = true
				},
				new Piece.Requirement
				{
					m_resItem = Honey.GetComponent<ItemDrop>(),
					m_amount = 10,
					m_amountPerLevel = 1,
					m_recover = true
				},
				new Piece.Requirement
				{
					m_resItem = Queen.GetComponent<ItemDrop>(),
					m_amount = 1,
					m_amountPerLevel = 1,
					m_recover = false
				},
			};
			Debug.Log("Loaded BeeHiveBomber Recipe");
			ObjectDB.instance.m_recipes.Add(itemRecipeStick);
		}

		/// <summary>
		/// One craft turns 20 Honey into 20 ammo.
		/// </summary>
		public static void BombRecipe()
		{
			GameObject Honey = ObjectDB.instance.GetItemPrefab("Honey");

			Recipe itemRecipeBomb = (Recipe)bombrecipe;
			itemRecipeBomb.name = "Recipe_Bombs";
			itemRecipeBomb.m_amount = 20;
			itemRecipeBomb.m_minStationLevel = 1;
			itemRecipeBomb.m_item = bombammo.GetComponent<ItemDrop>();
			itemRecipeBomb.m_enabled = true;
			itemRecipeBomb.m_resources = new Piece.Requirement[]
			{
				new Piece.Requirement
				{
					m_resItem = Honey.GetComponent<ItemDrop>(),
					m_amount = 20,
					m_amountPerLevel = 1,
					m_recover = true
				},
			};
			Debug.Log("Loaded BeeHive Bombs Recipe");
			ObjectDB.instance.m_recipes.Add(itemRecipeBomb);
		}

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        public static class ZNetScene_Awake_Patch
        {
            /// <summary>
            /// Returning true lets the original Awake run after the prefabs have been added to its
            /// list.
            /// </summary>
            public static bool Prefix(ZNetScene __instance)
            {
                TryRegisterFabs(__instance);
                Debug.Log("Loading the stuff");
                return true;
            }
        }

        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        public static class ObjectDB_Awake_Patch
        {
            public static void Postfix()
            {
                Debug.Log("Trying to register Items");
                RegisterItems();
                AddSomeRecipes();
            }
        }
        /// <summary>
        /// Runs the same registration again after ObjectDB copies another database, relying on the
        /// guards against duplicates.
        /// </summary>
        [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
        public static class ObjectDB_CopyOtherDB_Patch
        {
            public static void Postfix()
            {
                Debug.Log("Trying to register Items");
                RegisterItems();
                AddSomeRecipes();
            }
        }

        /// <summary>
        /// Removes this plugin's patches when the plugin object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            _harmony?.UnpatchSelf();
        }
    }
}
