// Stand-in for the Input System's InputActionAsset and InputActionReference: action maps read from and written to
// Unity's .inputactions JSON ({"name","maps":[{"name","id","actions":[...],"bindings":[...]}],"controlSchemes":[...]}).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        public const string Extension = "inputactions";

        internal readonly List<InputActionMap> mapList = new List<InputActionMap>();
        internal readonly List<InputControlScheme> schemeList = new List<InputControlScheme>();

        public ReadOnlyArray<InputActionMap> actionMaps => mapList.ToArray();
        public ReadOnlyArray<InputControlScheme> controlSchemes => schemeList.ToArray();
        public bool enabled => mapList.Exists(m => m.enabled);
        public InputBinding? bindingMask { get; set; }

        public IEnumerable<InputBinding> bindings
        {
            get
            {
                var list = new List<InputBinding>();
                foreach (var map in mapList)
                {
                    list.AddRange(map.bindingList);
                }
                return list;
            }
        }

        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            asset.LoadFromJson(json);
            return asset;
        }

        public void LoadFromJson(string json)
        {
            foreach (var old in mapList)
            {
                old.Disable();
            }
            mapList.Clear();
            schemeList.Clear();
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
            foreach (JObject schemeJson in (root["controlSchemes"] as JArray) ?? new JArray())
            {
                string schemeName = (string)schemeJson["name"];
                schemeList.Add(new InputControlScheme(schemeName, Text(schemeJson, "bindingGroup") is string group && group.Length > 0 ? group : schemeName));
            }
        }

        public string ToJson()
        {
            var maps = new JArray();
            foreach (var map in mapList)
            {
                var actions = new JArray();
                foreach (var action in map.actionList)
                {
                    actions.Add(new JObject
                    {
                        ["name"] = action.name,
                        ["type"] = action.type.ToString(),
                        ["id"] = action.id.ToString(),
                        ["expectedControlType"] = action.expectedControlType ?? "",
                        ["processors"] = action.processors ?? "",
                        ["interactions"] = action.interactions ?? "",
                        ["initialStateCheck"] = action.wantsInitialStateCheck
                    });
                }
                var bindingArray = new JArray();
                foreach (var binding in map.bindingList)
                {
                    bindingArray.Add(new JObject
                    {
                        ["name"] = binding.name ?? "",
                        ["id"] = binding.id.ToString(),
                        ["path"] = binding.path ?? "",
                        ["interactions"] = binding.interactions ?? "",
                        ["processors"] = binding.processors ?? "",
                        ["groups"] = binding.groups ?? "",
                        ["action"] = binding.action ?? "",
                        ["isComposite"] = binding.isComposite,
                        ["isPartOfComposite"] = binding.isPartOfComposite
                    });
                }
                maps.Add(new JObject { ["name"] = map.name, ["id"] = map.id.ToString(), ["actions"] = actions, ["bindings"] = bindingArray });
            }
            var schemes = new JArray();
            foreach (var scheme in schemeList)
            {
                schemes.Add(new JObject { ["name"] = scheme.name, ["bindingGroup"] = scheme.bindingGroup, ["devices"] = new JArray() });
            }
            return new JObject { ["name"] = name, ["maps"] = maps, ["controlSchemes"] = schemes }.ToString(Formatting.Indented);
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

        public bool Contains(InputAction action) => action != null && mapList.Contains(action.map);

        public void Enable()
        {
            foreach (var map in mapList)
            {
                map.Enable();
            }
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

    public class InputActionReference : ScriptableObject
    {
        public InputActionAsset asset { get; private set; }
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        public void Set(InputAction action)
        {
            this.action = action;
            asset = action?.actionMap?.asset;
        }

        public void Set(InputActionAsset asset, string mapName, string actionName)
        {
            Set(asset.FindActionMap(mapName, true).FindAction(actionName, true));
        }

        public InputAction ToInputAction() => action;

        public static implicit operator InputAction(InputActionReference reference) => (object)reference == null ? null : reference.action;
    }
}
