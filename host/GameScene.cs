// The game's scene, built in code as the engine would load it: the managers, GameRoot with its
// state machines and their UI collections, the ViewManager with its layers, and the master assets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Player
{
    public static class GameScene
    {
        /// <summary>
        /// Each of these types is loaded only when data/ has a file named after the type plus
        /// ".json".
        /// </summary>
        static readonly Type[] AssetTypes = { typeof(GameSettingsAsset), typeof(GameTextAsset), typeof(ShopConversationAsset), typeof(ShopItemListAsset), typeof(StageSettingsAsset), typeof(SpriteAsset) };

        /// <summary>
        /// Types are looked up by name in the game's assembly, and names that are not found are
        /// skipped.
        /// </summary>
        static readonly string[] ManagerTypes = { "DataStorageManager", "UserStatusManager", "CommunicationManager", "SoundManager", "TimeManagerScript", "ButtonSelectorManager", "CharacterAssetManager", "GamePlayManager", "ViewManager" };

        /// <summary>
        /// The one instance of each type, used by Shared to fill any reference field whose exact
        /// type is a key here.
        /// </summary>
        static readonly Dictionary<Type, UnityEngine.Object> shared = new Dictionary<Type, UnityEngine.Object>();

        /// <summary>
        /// Inactive parent for the view templates made by MakeView.
        /// </summary>
        static GameObject prefabRoot;

        static UnityEngine.Object Shared(Type type)
        {
            // The check against null uses UnityEngine.Object's equality, so a destroyed object
            // counts as missing too.
            return shared.TryGetValue(type, out UnityEngine.Object o) && o != null ? o : null;
        }

        static Type GameType(string name)
        {
            return typeof(GameRoot).Assembly.GetType(name);
        }

        public static void Build()
        {
            // Cleared so a second Build starts without the objects of the first.
            shared.Clear();
            foreach (Type t in AssetTypes)
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(Engine.DataPath, t.Name + ".json")))
                    shared[t] = (UnityEngine.Object)typeof(SceneData).GetMethod("LoadAsset").MakeGenericMethod(t).Invoke(null, null);
            }

            prefabRoot = new GameObject("Prefabs");
            // Inactive, so every template under it stays inactive in the hierarchy.
            prefabRoot.SetActive(false);

            GameObject scene = new GameObject("Scene");
            // The scene stays inactive until every reference is filled, then it is switched on at
            // the end of Build.
            scene.SetActive(false);

            foreach (string name in ManagerTypes)
            {
                Type t = GameType(name);
                if (t == null) continue;
                GameObject go = Child(scene, name);
                Component c = go.AddComponent(t);
                // Registered by its type, so later reference fields of that type get this
                // instance.
                shared[t] = c;
                if (System.IO.File.Exists(System.IO.Path.Combine(Engine.DataPath, name + ".json")))
                    SceneData.Fill(c, SceneData.ReadJson(name + ".json"));
            }

            // The indexer throws if ViewManager was not among the managers created.
            ViewManager view_manager = (ViewManager)shared[typeof(ViewManager)];
            // The popup container lives under a "PopUpLayer" child of the ViewManager. It is made
            // active and registered as the shared instance of its controller type.
            GameObject container = MakeView("PopUpWindowContainer", typeof(PopUpWindowContainerUIController), Child(view_manager.gameObject, "PopUpLayer"));
            container.SetActive(true);
            shared[typeof(PopUpWindowContainerUIController)] = container.GetComponent<PopUpWindowContainerUIController>();

            GameObject game_main = Child(scene, "GameMain");
            shared[typeof(StateMachineManager)] = game_main.AddComponent<StateMachineManager>();
            game_main.AddComponent<GameMain>();

            GameObject game_root = Child(scene, "GameRoot");
            // Each top-level property names a state machine "M", whose state type is "MState".
            // Each inner property maps a UI name to its controller type name. Entries whose types
            // are not found are skipped.
            foreach (JsonProperty machine in SceneData.ReadJson("UICollections.json").EnumerateObject())
            {
                Type state_type = GameType(machine.Name + "State");
                if (state_type == null) continue;
                GameObject machine_object = Child(game_root, machine.Name);
                Component state = machine_object.AddComponent(state_type);
                var collection = new UIHelpers.UICollection();
                foreach (JsonProperty ui in machine.Value.EnumerateObject())
                {
                    Type controller = GameType(ui.Value.GetString());
                    if (controller == null) continue;
                    collection.UIDataList.Add(new UIHelpers.UIData { Name = ui.Name, UIPrefabs = MakeView(ui.Name, controller, prefabRoot) });
                }
                // ListOfUI is set by reflection because the state type is known only at run time.
                state_type.GetField("ListOfUI").SetValue(state, collection);
            }
            // GameRoot is added only after all its state objects exist under it.
            shared[typeof(GameRoot)] = game_root.AddComponent<GameRoot>();

            // Done after everything is added, so references can find any manager, view or state.
            SceneData.FillReferences(scene, Shared);
            StageLevel.Build(scene, Shared);
            scene.SetActive(true);
        }

        static GameObject Child(GameObject parent, string name)
        {
            // An existing child of the same name is reused, so repeated calls share one object.
            Transform found = parent.transform.Find(name);
            if (found != null) return found.gameObject;
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        /// <summary>
        /// A UI prefab: an inactive object with the screen's controller and its event receiver, the
        /// values data/Prefabs.json gives, and the rest of its references by the one rule.
        /// </summary>
        static GameObject MakeView(string name, Type controller, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.parent = parent.transform;
            SceneData.AddComponent(go, controller);
            // The receiver type is named from the controller's, for example "ShopUIController"
            // gives "ShopUIEvent". When none exists, only the controller is added.
            Type receiver = GameType(controller.Name.Replace("UIController", "UIEvent"));
            if (receiver != null) SceneData.AddComponent(go, receiver);

            // References are filled before the JSON values and again after them. The second pass
            // covers components the JSON adds.
            SceneData.FillReferences(go, Shared);
            JsonElement prefabs = SceneData.ReadJson("Prefabs.json");
            if (prefabs.TryGetProperty(name, out JsonElement values))
            {
                // Each key is a component type, or "object/type" ("object/child/type") for the one on that object of the prefab.
                SceneData.PrefabRoot = go;
                foreach (JsonProperty component in values.EnumerateObject())
                {
                    string[] path = component.Name.Split('/');
                    // The last path part is tried as a game type, then a UI type, then a
                    // UnityEngine type.
                    Type t = GameType(path.Last()) ?? typeof(UIWidget).Assembly.GetType(path.Last()) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + path.Last());
                    // "object/GameObject": {"active": false} holds that object hidden at load.
                    if (t == typeof(GameObject))
                    {
                        // The object part of the key names the object, and its "active" value
                        // shows or hides it.
                        SceneData.NamedComponent(string.Join("/", path.Take(path.Length - 1)), typeof(Transform)).gameObject.SetActive(component.Value.GetProperty("active").GetBoolean());
                        continue;
                    }
                    // A key with a path takes the named object's component. A bare type name uses
                    // the first such component anywhere in the prefab, inactive included, or adds
                    // one to the root.
                    Component c = path.Length > 1 ? SceneData.NamedComponent(string.Join("/", path.Take(path.Length - 1)), t) : go.GetComponentsInChildren(t, true).FirstOrDefault() ?? SceneData.AddComponent(go, t);
                    SceneData.Fill(c, component.Value);
                }
                SceneData.FillReferences(go, Shared);
            }
            // An object a field names as a prefab is a template: it stays inactive, as an asset would.
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
                foreach (var f in SceneData.SerializedFields(c.GetType()).Where(f => f.Name.Contains("Prefab") && typeof(Component).IsAssignableFrom(f.FieldType)))
                    (f.GetValue(c) as Component)?.gameObject.SetActive(false);
            return go;
        }
    }
}
