/*
 * Loads every exported definition from a JSON text resource and indexes it by id, by hash of id
 * and by type. The static constructor reads the resource and runs CalcMaps. UpdateCalcMaps reruns
 * CalcMaps on new text and replaces every index instead of merging. Each JSON collection names a
 * runtime type, and its entries are deserialized as that type and sorted into the game-item,
 * craft-recipe, island-spawnable and by-type indexes. Localizable derives localization keys from
 * the id. GameItem adds rarity, stacking, shallow cloning and sprite loading from atlases that are
 * cached on first use.
 */
using ExportLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace ConcreteSharedLogic.src.Items
{
    public static class Definitions
    {
        /// <summary>
        /// Resource folder whose Export text asset the static constructor reads.
        /// </summary>
        public const string RESOURCES_DEF_PATH = "Def";

        private static Dictionary<string, GameItem> _gameItemsDictionary = new Dictionary<string, GameItem>();
        public static Dictionary<Type, List<object>> AllDefinitionsByType = new Dictionary<Type, List<object>>();
        private static Dictionary<string, IIslandSpawnable> _inIslandSpawnable = new Dictionary<string, IIslandSpawnable>();
        /// <summary>
        /// Maps the HashHelper hash of an item id back to the id; the int overload of Get uses it.
        /// </summary>
        public static Dictionary<int, string> ItemsHashMap;
        /// <summary>
        /// Maps the hash of a recipe's product id back to the product id.
        /// </summary>
        public static Dictionary<int, string> CraftRecipesHashMap;

        static Definitions()
        {
            // Runs on first use of any Definitions member. If the asset is missing or isn't a
            // TextAsset, reading .text throws and the type fails to initialize.
            var rawData = (Resources.Load(RESOURCES_DEF_PATH + "/Export") as TextAsset).text;
            CalcMaps(rawData);
        }

        public static void UpdateCalcMaps(string rawString)
        {
            Debug.Log(rawString);
            CalcMaps(rawString);
        }

        private static void CalcMaps(string rawData)
        {
            // Every index gets a new instance first, so a reload drops earlier entries and
            // reloaded ids don't collide with old ones.
            ItemsHashMap = new Dictionary<int, string>();
            CraftRecipesHashMap = new Dictionary<int, string>();
            _gameItemsDictionary = new Dictionary<string, GameItem>();
            _inIslandSpawnable = new Dictionary<string, IIslandSpawnable>();
            AllDefinitionsByType = new Dictionary<Type, List<object>>();

            var collections = JsonConvert.DeserializeObject<ConcreteDefinitionCollection[]>(rawData);
            foreach (var collection in collections)
            {
                // The true argument makes an unknown type name throw instead of returning null.
                var type = Type.GetType(collection.TypeName, true);
                bool isSpawnable = type.GetInterfaces().Contains(typeof(IIslandSpawnable));
                // IsSubclassOf excludes the type itself, so GameItem is tested separately;
                // CraftRecipe is handled the same way below.
                bool isGameItem = type.IsSubclassOf(typeof(GameItem)) || type == typeof(GameItem);
                bool isCraftRecipe = type.IsSubclassOf(typeof(CraftRecipe)) || type == typeof(CraftRecipe);

                var definitions = new List<object>();
                // Each entry is turned back into text and deserialized as the runtime type that
                // the collection names.
                foreach (JObject json in collection.Data)
                    definitions.Add(JsonConvert.DeserializeObject(json.ToString(), type));

                if (isGameItem)
                {
                    foreach (var definition in definitions)
                    {
                        var gameItem = definition as GameItem;
                        // This dictionary is shared by every GameItem-type collection, so a
                        // repeated id anywhere makes Add throw.
                        _gameItemsDictionary.Add(gameItem.Id, gameItem);
                        // Two ids with equal hashes also make Add throw.
                        ItemsHashMap.Add(HashHelper.ComputeHash(gameItem.Id), gameItem.Id);
                    }
                }

                if (isCraftRecipe)
                {
                    foreach (var definition in definitions)
                    {
                        var recipe = definition as CraftRecipe;
                        // Keyed by product id hash, so two recipes for the same product make Add
                        // throw.
                        CraftRecipesHashMap.Add(HashHelper.ComputeHash(recipe.ProductId), recipe.ProductId);
                    }
                }

                // Two collections naming the same type append to a single list.
                if (!AllDefinitionsByType.ContainsKey(type))
                    AllDefinitionsByType.Add(type, new List<object>());

                foreach (var definition in definitions)
                {
                    AllDefinitionsByType[type].Add(definition);
                    if (isSpawnable)
                    {
                        var spawnable = (IIslandSpawnable)definition;
                        // Keyed by GetId(), and a repeated id throws.
                        _inIslandSpawnable.Add(spawnable.GetId(), spawnable);
                    }
                }
            }
        }

        public static string[] GetAllGameitemsNames()
        {
            return _gameItemsDictionary.Keys.ToArray();
        }

        /// <summary>
        /// Throws when the id is absent. Returns null when the item exists but isn't a T, because
        /// of the as cast.
        /// </summary>
        public static T Get<T>(string id) where T : GameItem
        {
            if (!_gameItemsDictionary.ContainsKey(id))
                throw new Exception("item not found " + id);
            return _gameItemsDictionary[id] as T;
        }

        /// <summary>
        /// The argument must be a HashHelper hash of an item id; the id is then resolved through
        /// ItemsHashMap.
        /// </summary>
        public static T Get<T>(int id) where T : GameItem
        {
            if (!ItemsHashMap.ContainsKey(id))
                throw new Exception("item not found " + id);
            return _gameItemsDictionary[ItemsHashMap[id]] as T;
        }

        public static IIslandSpawnable GetIIslandSpawnable(string id)
        {
            if (!_inIslandSpawnable.ContainsKey(id))
                throw new Exception("iisalndspawnable not found " + id);
            return _inIslandSpawnable[id];
        }

        /// <summary>
        /// Returns null for a null id, an unknown id, or an item that isn't a T.
        /// </summary>
        public static T TryGet<T>(string id) where T : GameItem
        {
            if (id == null)
                return null;
            if (!_gameItemsDictionary.ContainsKey(id))
                return null;
            return _gameItemsDictionary[id] as T;
        }

        public static List<T> GetAll<T>()
        {
            // Matches the exact type key only: subclasses stored under their own type aren't
            // included. A type with no collection throws KeyNotFoundException.
            return AllDefinitionsByType[typeof(T)].Cast<T>().ToList();
        }

        public static T GetClone<T>(string id) where T : GameItem
        {
            if (!_gameItemsDictionary.ContainsKey(id))
                throw new Exception("item not found " + id);
            // Clone is a MemberwiseClone, so reference-type fields stay shared with the stored
            // definition.
            return _gameItemsDictionary[id].Clone() as T;
        }

        public static T TryGetClone<T>(string id) where T : GameItem
        {
            if (!_gameItemsDictionary.ContainsKey(id))
                return null;
            return _gameItemsDictionary[id].Clone() as T;
        }

        /// <summary>
        /// Returns the first definition of exact type T, in load order, for which selector is true.
        /// Returns null when none match or T has no collection.
        /// </summary>
        public static T Get<T>(Func<T, bool> selector) where T : class
        {
            if (!AllDefinitionsByType.ContainsKey(typeof(T)))
                return null;

            var definitions = AllDefinitionsByType[typeof(T)];
            for (int i = 0; i < definitions.Count; i++)
            {
                var definition = definitions[i];
                if (selector(definition as T))
                    return definition as T;
            }
            return null;
        }

        public static List<string> GetAllLocalizeKeys()
        {
            var keys = new List<string>();
            foreach (var pair in AllDefinitionsByType)
            {
                // IsSubclassOf skips Localizable itself; only derived types contribute keys.
                if (!pair.Key.IsSubclassOf(typeof(Localizable)))
                    continue;

                foreach (var definition in pair.Value)
                {
                    var localizable = definition as Localizable;
                    // Each definition adds two keys, e.g. id axe gives axe_key and
                    // axe_description.
                    keys.Add(localizable.GetNameKey());
                    keys.Add(localizable.GetDescriptionKey());
                }
            }
            return keys;
        }
    }

    /// <summary>
    /// Base for definitions with an id; its localization keys are the id plus a fixed suffix.
    /// </summary>
    public class Localizable
    {
        /// <summary>
        /// Идентификатор для базы данных
        /// </summary>
        public string Id;

        public string GetNameKey()
        {
            return Id + "_key";
        }
        public string GetDescriptionKey()
        {
            return Id + "_description";
        }
    }

    public class GameItem:Localizable
    {
        /// <summary>
        /// Категоризация
        /// </summary>
        public RarityType Rarity;

        /// <summary>
        /// Объем стакинга. 1 - без стакинга, -1 без лимитов, всегда стакается в один.
        /// </summary>
        public int StackSize;

        /// <summary>
        /// Cache shared by both LoadIcon overloads. It is filled once from the GameItems atlas
        /// folder, and null means not loaded yet.
        /// </summary>
        protected static Dictionary<string, Sprite> _sprites;
        /// <summary>
        /// Separate cache for shop icons, filled on the first LoadShopSprite call.
        /// </summary>
        static Dictionary<string, Sprite> _shopSprites;

        public object Clone()
        {
            // Shallow copy: nested objects such as lists or dictionaries aren't duplicated.
            return MemberwiseClone();
        }

        public virtual Sprite LoadIcon()
        {
            if (_sprites == null)
            {
                _sprites = new Dictionary<string, Sprite>();
                // Add throws if two sprites in the folder share a name.
                var sprites = Resources.LoadAll("Atlasses/GameItems/", typeof(Sprite)).Cast<Sprite>();

                foreach (var sprite in sprites)
                {
                    _sprites.Add(sprite.name, sprite);
                }
            }

            // The default icon name is the id plus _icon. A missing sprite logs an error and
            // returns null.
            var spriteName = Id + "_icon";
            if (_sprites.ContainsKey(spriteName))
                return _sprites[spriteName];
            else
            {
                Debug.LogError($"sprite with name {spriteName} is null");
                return null;
            }
        }

        public Sprite LoadRarityIcon()
        {
            // Any rarity other than these three has no frame and returns null.
            switch (Rarity)
            {
                case RarityType.uncommon:
                    // Frames come from the same GameItems atlas cache as item icons, through the
                    // static overload.
                    return LoadIcon("slot-frame-green");
                case RarityType.rare:
                    return LoadIcon("slot-frame-blue");
                case RarityType.mythical:
                    return LoadIcon("slot-frame-purple");
                default:
                    return null;
            }
        }

        public static Sprite LoadShopSprite(string name)
        {
            if (_shopSprites == null)
            {
                _shopSprites = new Dictionary<string, Sprite>();

                // Duplicate sprite names in the ShopIcons folder make Add throw.
                var sprites = Resources.LoadAll<Sprite>("Atlasses/ShopIcons");
                foreach (var sprite in sprites)
                {
                    _shopSprites.Add(sprite.name, sprite);
                }
            }

            if (_shopSprites.ContainsKey(name))
                return _shopSprites[name];
            else
            {
                Debug.LogError($"sprite with name {name} is null");
                return null;
            }
        }
        
        public static Sprite LoadIcon(string name)
        {
            if (_sprites == null)
            {
                _sprites = new Dictionary<string, Sprite>();
                var sprites = Resources.LoadAll("Atlasses/GameItems/", typeof(Sprite)).Cast<Sprite>();

                foreach (var sprite in sprites)
                {
                    _sprites.Add(sprite.name, sprite);
                }
            }

            if (_sprites.ContainsKey(name))
                return _sprites[name];
            else
            {
                Debug.LogError($"sprite with name {name} is null");
                return null;
            }
        }

        /// <summary>
        /// Compares rarity enum values by sign only and multiplies by sortOrder. If X's value is
        /// greater, the result is sortOrder (1 by default, -1 when reversed); equal values give 0.
        /// </summary>
        public static int RarityComparer(GameItem itemX, GameItem itemY, int sortOrder = 1)
        {
            int compareValue = 0;
            if (itemX.Rarity > itemY.Rarity)
                compareValue = 1;
            else if (itemX.Rarity < itemY.Rarity)
                compareValue = -1;
            return compareValue * sortOrder;
        }
    }
}
