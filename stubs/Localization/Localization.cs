// Stand-in for Unity Localization: the start registers locales, string tables and asset tables; the selected
// locale (the first registered until one is chosen) raises SelectedLocaleChanged when it changes, and a string
// lookup gives the selected locale's text, or the key itself when the table has no entry for it.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.StandIn;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        [SerializeField] private string code;

        public LocaleIdentifier(string code)
        {
            this.code = code;
        }

        public string Code
        {
            get { return code; }
        }

        public override string ToString()
        {
            return code;
        }
    }

    public class Locale : ScriptableObject
    {
        public LocaleIdentifier Identifier { get; set; }

        public string LocaleName { get; set; }

        public override string ToString()
        {
            return LocaleName + " (" + Identifier.Code + ")";
        }
    }
}

namespace UnityEngine.Localization.Tables
{
    public struct TableReference
    {
        public string TableCollectionName { get; private set; }

        public static implicit operator TableReference(string tableCollectionName)
        {
            return new TableReference { TableCollectionName = tableCollectionName };
        }
    }

    public struct TableEntryReference
    {
        public string Key { get; private set; }

        public static implicit operator TableEntryReference(string key)
        {
            return new TableEntryReference { Key = key };
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        private static Locale selected;

        public static event Action<Locale> SelectedLocaleChanged;

        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();

        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();

        public static LocalizedAssetDatabase AssetDatabase { get; } = new LocalizedAssetDatabase();

        /// <summary>
        /// Falls back to the first registered locale in this stub, while Unity Localization picks
        /// the starting locale through its locale selectors.
        /// </summary>
        public static Locale SelectedLocale
        {
            get
            {
                if (selected == null && AvailableLocales.Locales.Count > 0)
                {
                    selected = AvailableLocales.Locales[0];
                }
                return selected;
            }
            set
            {
                if (selected == value)
                {
                    return;
                }
                selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        internal static string SelectedCode
        {
            get { return SelectedLocale != null ? SelectedLocale.Identifier.Code : null; }
        }

        [LoopHook(LoopPhase.Reset)]
        private static void Reset()
        {
            selected = null;
            SelectedLocaleChanged = null;
            AvailableLocales.locales = null;
        }
    }

    public class LocalesProvider
    {
        internal List<Locale> locales;

        // The registered locales, made afresh as assets of the running world.
        public List<Locale> Locales
        {
            get
            {
                if (locales == null)
                {
                    locales = new List<Locale>();
                    foreach (KeyValuePair<string, string> pair in StandIn.LocalizationRegistry.localeNames)
                    {
                        Locale locale = ScriptableObject.CreateInstance<Locale>();
                        locale.Identifier = new LocaleIdentifier(pair.Key);
                        locale.LocaleName = pair.Value;
                        locale.name = pair.Value;
                        locales.Add(locale);
                    }
                }
                return locales;
            }
        }
    }

    public class LocalizedStringDatabase
    {
        /// <summary>
        /// A missing entry gives the key itself in this stub, whereas Unity Localization by default
        /// gives a message saying no translation was found.
        /// </summary>
        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference)
        {
            string key = tableEntryReference.Key;
            return StandIn.LocalizationRegistry.strings.TryGetValue((tableReference.TableCollectionName, key, LocalizationSettings.SelectedCode), out string value) ? value : key;
        }
    }

    public class LocalizedAssetDatabase
    {
        public TObject GetLocalizedAsset<TObject>(TableReference tableReference, TableEntryReference tableEntryReference) where TObject : Object
        {
            StandIn.LocalizationRegistry.assets.TryGetValue((tableReference.TableCollectionName, tableEntryReference.Key, LocalizationSettings.SelectedCode), out Object asset);
            return asset as TObject;
        }
    }
}

namespace UnityEngine.Localization.StandIn
{
    // What the start registers: locales in order, and per table, key and locale code a string or an asset.
    // Kept across a world reset, like the core's scene registry.
    public static class LocalizationRegistry
    {
        internal static readonly List<KeyValuePair<string, string>> localeNames = new List<KeyValuePair<string, string>>();
        internal static readonly Dictionary<(string, string, string), string> strings = new Dictionary<(string, string, string), string>();
        internal static readonly Dictionary<(string, string, string), Object> assets = new Dictionary<(string, string, string), Object>();

        public static void AddLocale(string code, string localeName)
        {
            localeNames.RemoveAll(p => p.Key == code);
            localeNames.Add(new KeyValuePair<string, string>(code, localeName));
            LocalizationSettings.AvailableLocales.locales = null;
        }

        public static void AddString(string table, string key, string localeCode, string value)
        {
            strings[(table, key, localeCode)] = value;
        }

        public static void AddAsset(string table, string key, string localeCode, Object asset)
        {
            assets[(table, key, localeCode)] = asset;
        }

        public static void Clear()
        {
            localeNames.Clear();
            strings.Clear();
            assets.Clear();
            LocalizationSettings.AvailableLocales.locales = null;
        }
    }
}
