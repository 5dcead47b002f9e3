// Stand-in for UnityEngine.InputSystem.InputActionSetupExtensions (Unity's Input System package): building
// assets, maps, actions, bindings, composites and control schemes in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (asset.FindActionMap(name) != null)
            {
                throw new InvalidOperationException($"An action map called '{name}' already exists in '{asset}'");
            }
            var map = new InputActionMap(name);
            asset.AddActionMap(map);
            return map;
        }

        public static void AddActionMap(this InputActionAsset asset, InputActionMap map)
        {
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }
            if (map == null)
            {
                throw new ArgumentNullException(nameof(map));
            }
            // This stub rejects only a map owned by another asset and silently re-adds one already
            // owned by this asset. Unity throws InvalidOperationException for any of these: a map
            // that already belongs to any asset, a map with no name, or a map whose name the asset
            // already uses.
            if (map.m_Asset != null && map.m_Asset != asset)
            {
                throw new InvalidOperationException($"Action map '{map}' already belongs to '{map.m_Asset}'");
            }
            map.m_Asset = asset;
            if (!asset.m_ActionMaps.Contains(map))
            {
                asset.m_ActionMaps.Add(map);
            }
        }

        public static void RemoveActionMap(this InputActionAsset asset, InputActionMap map)
        {
            if (asset.m_ActionMaps.Remove(map))
            {
                map.m_Asset = null;
            }
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null,
            string interactions = null, string processors = null, string groups = null, string expectedControlLayout = null)
        {
            // Actions can be added here while the map is enabled; Unity throws
            // InvalidOperationException when the map is enabled.
            if (map == null)
            {
                throw new ArgumentNullException(nameof(map));
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Action must have a name", nameof(name));
            }
            if (map.FindAction(name) != null)
            {
                throw new InvalidOperationException($"Cannot add action with duplicate name '{name}' to set '{map.name}'");
            }
            var action = new InputAction(name, type, null, interactions, processors, expectedControlLayout)
            {
                m_ActionMap = map,
            };
            map.m_Actions.Add(action);
            if (!string.IsNullOrEmpty(binding))
            {
                action.AddBinding(binding, groups: groups);
            }
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            return action.AddBinding(new InputBinding(path, action?.name, groups, processors, interactions));
        }

        public static BindingSyntax AddBinding(this InputAction action, InputBinding binding)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var index = action.AddBindingInternal(binding);
            return new BindingSyntax(action, index);
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (string.IsNullOrEmpty(composite))
            {
                throw new ArgumentException("Composite name cannot be empty", nameof(composite));
            }
            var binding = new InputBinding(composite, action.name, null, processors, interactions, InteractionParser.SplitNameAndParameters(composite, null))
            {
                isComposite = true,
            };
            var index = action.AddBindingInternal(binding);
            return new CompositeSyntax(action, index);
        }

        public static ControlSchemeSyntax AddControlScheme(this InputActionAsset asset, string name)
        {
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            asset.m_ControlSchemes.Add(new InputControlScheme(name));
            return new ControlSchemeSyntax(asset, asset.m_ControlSchemes.Count - 1);
        }

        public static void AddControlScheme(this InputActionAsset asset, InputControlScheme controlScheme)
        {
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }
            asset.m_ControlSchemes.Add(controlScheme);
        }

        public struct BindingSyntax
        {
            private readonly InputAction _action;

            internal BindingSyntax(InputAction action, int bindingIndex)
            {
                _action = action;
                this.bindingIndex = bindingIndex;
            }

            public int bindingIndex { get; }

            public InputBinding binding => _action.m_Bindings[bindingIndex];

            public bool valid => _action != null && bindingIndex >= 0 && bindingIndex < _action.m_Bindings.Count;

            public BindingSyntax WithName(string name)
            {
                var changed = binding;
                changed.name = name;
                return Set(changed);
            }

            public BindingSyntax WithPath(string path)
            {
                var changed = binding;
                changed.path = path;
                return Set(changed);
            }

            public BindingSyntax WithGroup(string group)
            {
                var changed = binding;
                changed.groups = Append(changed.groups, group);
                return Set(changed);
            }

            public BindingSyntax WithGroups(string groups) => WithGroup(groups);

            public BindingSyntax WithInteraction(string interaction)
            {
                var changed = binding;
                changed.interactions = Append(changed.interactions, interaction);
                return Set(changed);
            }

            public BindingSyntax WithInteractions(string interactions) => WithInteraction(interactions);

            public BindingSyntax WithProcessor(string processor)
            {
                var changed = binding;
                changed.processors = Append(changed.processors, processor);
                return Set(changed);
            }

            public BindingSyntax WithProcessors(string processors) => WithProcessor(processors);

            public void Erase()
            {
                // Only this one entry is removed, so erasing a composite leaves its part bindings
                // in the list; Unity's Erase on a composite also removes the parts that follow it.
                _action.m_Bindings.RemoveAt(bindingIndex);
                _action.OnBindingsChanged();
            }

            private BindingSyntax Set(InputBinding changed)
            {
                _action.SetBinding(bindingIndex, changed);
                return this;
            }

            private static string Append(string current, string added)
            {
                if (string.IsNullOrEmpty(current))
                {
                    return added;
                }
                return string.IsNullOrEmpty(added) ? current : current + InputBinding.Separator + added;
            }
        }

        public struct CompositeSyntax
        {
            private readonly InputAction _action;

            internal CompositeSyntax(InputAction action, int compositeIndex)
            {
                _action = action;
                bindingIndex = compositeIndex;
            }

            public int bindingIndex { get; }

            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                var part = new InputBinding(binding, _action.name, groups, processors, null, name)
                {
                    isPartOfComposite = true,
                };
                var insertAt = bindingIndex + 1;
                while (insertAt < _action.m_Bindings.Count && _action.m_Bindings[insertAt].isPartOfComposite)
                {
                    insertAt++;
                }
                part.m_Id = Guid.NewGuid().ToString();
                _action.m_Bindings.Insert(insertAt, part);
                _action.OnBindingsChanged();
                return this;
            }
        }

        public struct ControlSchemeSyntax
        {
            private readonly InputActionAsset _asset;
            private readonly int _index;

            internal ControlSchemeSyntax(InputActionAsset asset, int index)
            {
                _asset = asset;
                _index = index;
            }

            public ControlSchemeSyntax WithBindingGroup(string bindingGroup)
            {
                var scheme = _asset.m_ControlSchemes[_index];
                scheme.m_BindingGroup = bindingGroup;
                _asset.m_ControlSchemes[_index] = scheme;
                return this;
            }

            public ControlSchemeSyntax WithRequiredDevice(string controlPath) => AddRequirement(controlPath, false, false);

            public ControlSchemeSyntax WithOptionalDevice(string controlPath) => AddRequirement(controlPath, true, false);

            public ControlSchemeSyntax OrWithRequiredDevice(string controlPath) => AddRequirement(controlPath, false, true);

            public InputControlScheme Done() => _asset.m_ControlSchemes[_index];

            private ControlSchemeSyntax AddRequirement(string controlPath, bool optional, bool or)
            {
                var scheme = _asset.m_ControlSchemes[_index];
                var requirements = (scheme.m_DeviceRequirements ?? Array.Empty<InputControlScheme.DeviceRequirement>()).ToList();
                requirements.Add(new InputControlScheme.DeviceRequirement { controlPath = controlPath, isOptional = optional, isOR = or });
                scheme.m_DeviceRequirements = requirements.ToArray();
                _asset.m_ControlSchemes[_index] = scheme;
                return this;
            }
        }
    }
}
