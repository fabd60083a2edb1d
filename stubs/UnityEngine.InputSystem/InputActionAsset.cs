// Stand-in for the Input System's InputActionAsset and InputActionReference: action maps read from Unity's
// .inputactions JSON ({"name","maps":[{"name","id","actions":[...],"bindings":[...]}],...}).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        internal readonly List<InputActionMap> mapList = new List<InputActionMap>();

        public InputBinding? bindingMask { get; set; }

        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            asset.LoadFromJson(json);
            return asset;
        }

        /// <summary>
        /// Reads only the asset name and its maps, actions and bindings; the control schemes that
        /// the package's LoadFromJson also takes from this JSON are not loaded in this stub.
        /// </summary>
        public void LoadFromJson(string json)
        {
            foreach (var old in mapList)
            {
                old.Disable();
            }
            mapList.Clear();
            var root = JObject.Parse(json);
            name = (string)root["name"] ?? name;
            foreach (JObject mapJson in (root["maps"] as JArray) ?? new JArray())
            {
                string mapName = (string)mapJson["name"];
                var map = new InputActionMap(mapName) { owner = this, id = ReadId(mapJson, "map:" + mapName) };
                foreach (JObject actionJson in (mapJson["actions"] as JArray) ?? new JArray())
                {
                    string actionName = (string)actionJson["name"];
                    Enum.TryParse((string)actionJson["type"] ?? "Value", true, out InputActionType type);
                    var action = new InputAction(map, actionName, type)
                    {
                        id = ReadId(actionJson, "action:" + mapName + "/" + actionName),
                        expectedControlType = Text(actionJson, "expectedControlType"),
                        processors = Text(actionJson, "processors"),
                        interactions = Text(actionJson, "interactions"),
                        wantsInitialStateCheck = (bool?)actionJson["initialStateCheck"] ?? false
                    };
                    map.actionList.Add(action);
                }
                int index = 0;
                foreach (JObject bindingJson in (mapJson["bindings"] as JArray) ?? new JArray())
                {
                    map.bindingList.Add(new InputBinding
                    {
                        name = Text(bindingJson, "name"),
                        id = ReadId(bindingJson, "binding:" + mapName + "/" + index++),
                        path = Text(bindingJson, "path"),
                        interactions = Text(bindingJson, "interactions"),
                        processors = Text(bindingJson, "processors"),
                        groups = Text(bindingJson, "groups"),
                        action = Text(bindingJson, "action"),
                        isComposite = (bool?)bindingJson["isComposite"] ?? false,
                        isPartOfComposite = (bool?)bindingJson["isPartOfComposite"] ?? false
                    });
                }
                map.RebuildIndices();
                mapList.Add(map);
            }
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            bool isId = Guid.TryParse((nameOrId ?? "").Trim('{', '}'), out var guid);
            var map = mapList.Find(m => (isId && m.id == guid) || string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
            {
                throw new ArgumentException("No action map '" + nameOrId + "' in asset '" + name + "'");
            }
            return map;
        }

        // "Map/Action", an action name (first map that has it) or an action id.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = null;
            int slash = actionNameOrId?.IndexOf('/') ?? -1;
            if (slash > 0)
            {
                found = FindActionMap(actionNameOrId.Substring(0, slash))?.Lookup(actionNameOrId.Substring(slash + 1));
            }
            for (int i = 0; found == null && slash < 0 && i < mapList.Count; i++)
            {
                found = mapList[i].Lookup(actionNameOrId);
            }
            if (found == null && throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in asset '" + name + "'");
            }
            return found;
        }

        public void Disable()
        {
            foreach (var map in mapList)
            {
                map.Disable();
            }
        }

        public IEnumerator<InputAction> GetEnumerator()
        {
            foreach (var map in mapList)
            {
                foreach (var action in map.actionList)
                {
                    yield return action;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static string Text(JObject json, string key)
        {
            return json[key] == null || json[key].Type == JTokenType.Null ? null : (string)json[key];
        }

        // A file without ids gets ids made from names and positions, so saved overrides still match after a restart.
        private static Guid ReadId(JObject json, string seed)
        {
            if (Guid.TryParse(Text(json, "id") ?? "", out var id))
            {
                return id;
            }
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(seed)));
            }
        }
    }

    /// <summary>
    /// Empty in this stub, unlike the package's InputActionReference, which refers to an action,
    /// exposes it through an action property and can be made for an action with Create.
    /// </summary>
    public class InputActionReference : ScriptableObject
    {
    }
}
