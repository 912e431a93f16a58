// Stand-in for the Input System's InputActionAsset/InputActionMap: the .inputactions JSON (maps, actions, bindings, control schemes) as live actions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap : IEnumerable<InputAction>, IDisposable
    {
        private readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }

        public string name { get; internal set; }
        public Guid id { get; internal set; } = Guid.NewGuid();
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => actionList;
        public InputBinding? bindingMask { get; set; }

        internal void Add(InputAction action)
        {
            action.actionMap = this;
            actionList.Add(action);
        }

        public InputAction FindAction(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (var action in actionList)
                if (string.Equals(action.name, nameOrId, StringComparison.OrdinalIgnoreCase) || IdMatches(action.id, nameOrId)) return action;
            if (throwIfNotFound) throw new ArgumentException("No action '" + nameOrId + "' in map '" + name + "'", nameof(nameOrId));
            return null;
        }

        public void Enable() { foreach (var action in actionList) action.Enable(); }
        public void Disable() { foreach (var action in actionList) action.Disable(); }
        public void Dispose() => Disable();

        public IEnumerator<InputAction> GetEnumerator() => actionList.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => (asset != null ? asset.name + ":" : string.Empty) + name;

        internal static bool IdMatches(Guid id, string text)
        {
            if (string.IsNullOrEmpty(text)) return false;
            return Guid.TryParse(text.Trim('{', '}'), out var parsed) && parsed == id;
        }
    }

    /// <summary>The asset's serialized form: the .inputactions JSON layout.</summary>
    [Serializable]
    public sealed class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        public const string Extension = "inputactions";

        [SerializeField] internal MapData[] maps = Array.Empty<MapData>();
        /// <summary>
        /// Control schemes are parsed into this internal array and are not read again in this
        /// class, whereas Unity exposes them through the asset's public controlSchemes property.
        /// </summary>
        [SerializeField] internal SchemeData[] controlSchemes = Array.Empty<SchemeData>();

        [NonSerialized] private List<InputActionMap> runtimeMaps;
        [NonSerialized] private InputActionAsset runtimeOwner;
        [NonSerialized] private InputBinding? mask;

        public InputBinding? bindingMask { get => mask; set => mask = value; }

        private List<InputActionMap> Maps
        {
            get
            {
                // Built from the serialized data once per object, so a clone made by Instantiate gets its own live actions.
                if (runtimeMaps == null || !ReferenceEquals(runtimeOwner, this)) Build();
                return runtimeMaps;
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
            if (json == null) throw new ArgumentNullException(nameof(json));
            runtimeMaps?.ForEach(map => map.Disable());
            using (var document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                var root = document.RootElement;
                if (root.TryGetProperty("name", out var nameElement) && nameElement.ValueKind == JsonValueKind.String) name = nameElement.GetString();
                var mapList = new List<MapData>();
                if (root.TryGetProperty("maps", out var mapsElement) && mapsElement.ValueKind == JsonValueKind.Array)
                {
                    foreach (var mapElement in mapsElement.EnumerateArray())
                    {
                        var map = new MapData { name = Str(mapElement, "name"), id = Str(mapElement, "id") };
                        var actionList = new List<ActionData>();
                        if (mapElement.TryGetProperty("actions", out var actionsElement) && actionsElement.ValueKind == JsonValueKind.Array)
                            foreach (var a in actionsElement.EnumerateArray())
                                actionList.Add(new ActionData
                                {
                                    name = Str(a, "name"), type = Str(a, "type"), id = Str(a, "id"), expectedControlType = Str(a, "expectedControlType"),
                                    processors = Str(a, "processors"), interactions = Str(a, "interactions"), initialStateCheck = Bool(a, "initialStateCheck")
                                });
                        var bindingList = new List<BindingData>();
                        if (mapElement.TryGetProperty("bindings", out var bindingsElement) && bindingsElement.ValueKind == JsonValueKind.Array)
                            foreach (var b in bindingsElement.EnumerateArray())
                                bindingList.Add(new BindingData
                                {
                                    name = Str(b, "name"), id = Str(b, "id"), path = Str(b, "path"), interactions = Str(b, "interactions"),
                                    processors = Str(b, "processors"), groups = Str(b, "groups"), action = Str(b, "action"),
                                    isComposite = Bool(b, "isComposite"), isPartOfComposite = Bool(b, "isPartOfComposite")
                                });
                        map.actions = actionList.ToArray();
                        map.bindings = bindingList.ToArray();
                        mapList.Add(map);
                    }
                }
                var schemeList = new List<SchemeData>();
                if (root.TryGetProperty("controlSchemes", out var schemesElement) && schemesElement.ValueKind == JsonValueKind.Array)
                {
                    foreach (var s in schemesElement.EnumerateArray())
                    {
                        var devices = new List<DeviceData>();
                        if (s.TryGetProperty("devices", out var devicesElement) && devicesElement.ValueKind == JsonValueKind.Array)
                            foreach (var d in devicesElement.EnumerateArray())
                                devices.Add(new DeviceData { devicePath = Str(d, "devicePath"), isOptional = Bool(d, "isOptional"), isOR = Bool(d, "isOR") });
                        schemeList.Add(new SchemeData { name = Str(s, "name"), bindingGroup = Str(s, "bindingGroup"), devices = devices.ToArray() });
                    }
                }
                maps = mapList.ToArray();
                controlSchemes = schemeList.ToArray();
            }
            runtimeMaps = null;
        }

        /// <summary>"Map/Action", a bare action name (first map that has it) or an action id.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (!string.IsNullOrEmpty(actionNameOrId))
            {
                int slash = actionNameOrId.IndexOf('/');
                if (slash > 0)
                {
                    var map = FindActionMap(actionNameOrId.Substring(0, slash));
                    var found = map?.FindAction(actionNameOrId.Substring(slash + 1));
                    if (found != null) return found;
                }
                else
                {
                    foreach (var map in Maps)
                    {
                        var found = map.FindAction(actionNameOrId);
                        if (found != null) return found;
                    }
                }
            }
            if (throwIfNotFound) throw new ArgumentException("No action '" + actionNameOrId + "' in asset '" + name + "'", nameof(actionNameOrId));
            return null;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (var map in Maps)
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase) || InputActionMap.IdMatches(map.id, nameOrId)) return map;
            if (throwIfNotFound) throw new ArgumentException("No action map '" + nameOrId + "' in asset '" + name + "'", nameof(nameOrId));
            return null;
        }

        public void Enable() { foreach (var map in Maps) map.Enable(); }
        public void Disable() { if (runtimeMaps != null && ReferenceEquals(runtimeOwner, this)) foreach (var map in runtimeMaps) map.Disable(); }

        public IEnumerator<InputAction> GetEnumerator()
        {
            foreach (var map in Maps)
                foreach (var action in map.actions) yield return action;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Build()
        {
            runtimeOwner = this;
            runtimeMaps = new List<InputActionMap>();
            foreach (var data in maps ?? Array.Empty<MapData>())
            {
                if (data == null) continue;
                var map = new InputActionMap(data.name) { asset = this };
                if (Guid.TryParse(data.id, out var mapId)) map.id = mapId;
                foreach (var actionData in data.actions ?? Array.Empty<ActionData>())
                {
                    Enum.TryParse(actionData.type, true, out InputActionType type);
                    var action = new InputAction(actionData.name, type, null, actionData.interactions, actionData.processors, actionData.expectedControlType)
                    {
                        wantsInitialStateCheck = actionData.initialStateCheck
                    };
                    if (Guid.TryParse(actionData.id, out var actionId)) action.id = actionId;
                    map.Add(action);
                }
                // Bindings name their action; composite parts follow their composite and go to the same action.
                InputAction compositeOwner = null;
                foreach (var bindingData in data.bindings ?? Array.Empty<BindingData>())
                {
                    var binding = new InputBinding(bindingData.path, bindingData.action, Empty(bindingData.groups), Empty(bindingData.processors),
                        Empty(bindingData.interactions), Empty(bindingData.name))
                    {
                        isComposite = bindingData.isComposite,
                        isPartOfComposite = bindingData.isPartOfComposite
                    };
                    if (Guid.TryParse(bindingData.id, out var bindingId)) binding.id = bindingId;
                    var owner = bindingData.isPartOfComposite && compositeOwner != null ? compositeOwner : map.FindAction(bindingData.action);
                    if (bindingData.isComposite) compositeOwner = owner;
                    else if (!bindingData.isPartOfComposite) compositeOwner = null;
                    // A binding whose action name or id matches no action in the map is dropped
                    // here, while Unity keeps such bindings in the map's bindings list.
                    owner?.bindingList.Add(binding);
                }
                runtimeMaps.Add(map);
            }
        }

        private static string Empty(string text) => string.IsNullOrEmpty(text) ? null : text;

        private static string Str(JsonElement element, string property)
            => element.TryGetProperty(property, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : string.Empty;

        private static bool Bool(JsonElement element, string property)
            => element.TryGetProperty(property, out var value) && value.ValueKind == JsonValueKind.True;

        [Serializable]
        internal sealed class MapData
        {
            public string name;
            public string id;
            public ActionData[] actions;
            public BindingData[] bindings;
        }

        [Serializable]
        internal sealed class ActionData
        {
            public string name;
            public string type;
            public string id;
            public string expectedControlType;
            public string processors;
            public string interactions;
            public bool initialStateCheck;
        }

        [Serializable]
        internal sealed class BindingData
        {
            public string name;
            public string id;
            public string path;
            public string interactions;
            public string processors;
            public string groups;
            public string action;
            public bool isComposite;
            public bool isPartOfComposite;
        }

        [Serializable]
        internal sealed class SchemeData
        {
            public string name;
            public string bindingGroup;
            public DeviceData[] devices;
        }

        [Serializable]
        internal sealed class DeviceData
        {
            public string devicePath;
            public bool isOptional;
            public bool isOR;
        }
    }

    /// <summary>A serialized reference to one action of an asset.</summary>
    public class InputActionReference : ScriptableObject
    {
        [SerializeField] private InputActionAsset m_Asset;
        [SerializeField] private string m_ActionId;
        [NonSerialized] private InputAction standalone;

        public InputAction action
        {
            get
            {
                if (standalone != null) return standalone;
                if (m_Asset == null || string.IsNullOrEmpty(m_ActionId)) return null;
                foreach (var candidate in m_Asset)
                    if (InputActionMap.IdMatches(candidate.id, m_ActionId)) return candidate;
                return m_Asset.FindAction(m_ActionId);
            }
        }

        public void Set(InputAction target)
        {
            standalone = null;
            m_Asset = target?.actionMap?.asset;
            m_ActionId = target?.id.ToString();
            // An action that is not part of any asset is kept directly in this reference, whereas
            // Unity's Set throws InvalidOperationException for an action that is not part of an
            // InputActionAsset.
            if (target != null && m_Asset == null) standalone = target;
        }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        public override string ToString() => action != null ? action.ToString() : base.ToString();
    }
}
