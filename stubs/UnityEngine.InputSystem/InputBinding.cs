// Stand-in for the Input System's InputBinding: a binding's path, interactions and processors
// with their overrides, its groups and composite flags, masks, and its display string.
using System;

namespace UnityEngine.InputSystem
{
    public struct InputBinding : IEquatable<InputBinding>
    {
        [Flags]
        public enum DisplayStringOptions
        {
            DontUseShortDisplayNames = 1 << 0,
            DontOmitDevice = 1 << 1,
            DontIncludeInteractions = 1 << 2,
            IgnoreBindingOverrides = 1 << 3
        }

        public const char Separator = ';';

        public string name { get; set; }
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string interactions { get; set; }
        public string overrideInteractions { get; set; }
        public string processors { get; set; }
        public string overrideProcessors { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        public string effectivePath => overridePath ?? path;
        public string effectiveInteractions => overrideInteractions ?? interactions;
        public string effectiveProcessors => overrideProcessors ?? processors;
        public bool hasOverrides => overridePath != null || overrideInteractions != null || overrideProcessors != null;

        public string ToDisplayString(DisplayStringOptions options = 0, InputControl control = null)
        {
            return ToDisplayString(out _, out _, options, control);
        }

        public string ToDisplayString(out string deviceLayoutName, out string controlPath, DisplayStringOptions options = 0, InputControl control = null)
        {
            string shown = (options & DisplayStringOptions.IgnoreBindingOverrides) != 0 ? path : effectivePath;
            deviceLayoutName = null;
            controlPath = null;
            if (string.IsNullOrEmpty(shown))
            {
                return "";
            }
            var pathOptions = InputControlPath.HumanReadableStringOptions.None;
            if ((options & DisplayStringOptions.DontOmitDevice) == 0)
            {
                pathOptions |= InputControlPath.HumanReadableStringOptions.OmitDevice;
            }
            if ((options & DisplayStringOptions.DontUseShortDisplayNames) == 0)
            {
                pathOptions |= InputControlPath.HumanReadableStringOptions.UseShortNames;
            }
            string text = InputControlPath.ToHumanReadableString(shown, out deviceLayoutName, out controlPath, pathOptions, control);
            if ((options & DisplayStringOptions.DontIncludeInteractions) == 0)
            {
                string shownInteractions = (options & DisplayStringOptions.IgnoreBindingOverrides) != 0 ? interactions : effectiveInteractions;
                var interaction = InputProcessors.CreateInteraction(shownInteractions);
                // Only a Hold or Tap interaction adds a prefix in this stub. The package prefixes
                // the display name of any interaction on the binding.
                if (interaction is Interactions.HoldInteraction)
                {
                    text = "Hold " + text;
                }
                else if (interaction is Interactions.TapInteraction)
                {
                    text = "Tap " + text;
                }
            }
            return text;
        }

        // This binding used as a mask: every field it sets must match the other binding.
        public bool Matches(InputBinding binding)
        {
            if (name != null && !string.Equals(name, binding.name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (id != Guid.Empty && id != binding.id)
            {
                return false;
            }
            if (path != null && !string.Equals(path, binding.path, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(path, binding.effectivePath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (action != null && !string.Equals(action, binding.action, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return groups == null || SharesGroup(groups, binding.groups);
        }

        internal static bool SharesGroup(string maskGroups, string bindingGroups)
        {
            if (string.IsNullOrEmpty(bindingGroups))
            {
                return false;
            }
            var have = bindingGroups.Split(Separator);
            foreach (var wanted in maskGroups.Split(Separator))
            {
                if (wanted.Length > 0 && Array.Exists(have, g => string.Equals(g, wanted, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares every field ordinally, case included, and includes id and name. The package's
        /// Equals instead compares the effective path, interactions and processors, the groups and
        /// the action, ignoring case.
        /// </summary>
        public bool Equals(InputBinding other)
        {
            return name == other.name && id == other.id && path == other.path && overridePath == other.overridePath
                && interactions == other.interactions && overrideInteractions == other.overrideInteractions
                && processors == other.processors && overrideProcessors == other.overrideProcessors && groups == other.groups
                && action == other.action && isComposite == other.isComposite && isPartOfComposite == other.isPartOfComposite;
        }

        public override bool Equals(object obj) => obj is InputBinding other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(id, path, overridePath, action);

        public override string ToString()
        {
            string text = (action != null ? action + ":" : "") + effectivePath;
            return string.IsNullOrEmpty(groups) ? text : text + " [" + groups + "]";
        }
    }
}
