// Stands in for the UI pieces laid out in Unity's editor that the start's scenes share: canvases, panels,
// localized labels and the menu buttons (OutGameButtonUI with its key, select rect and label).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class Ui
    {
        public static Canvas Canvas(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.layer = 5;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            Canvas canvas = go.AddComponent<Canvas>();
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            return canvas;
        }

        public static GameObject Panel(string name, Transform parent, bool active = true)
        {
            GameObject go = Wiring.MakeUI(name, parent);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            go.SetActive(active);
            return go;
        }

        // A text; with a key, a LocalizedTextUI draws it from UITable and redraws it when the locale changes.
        public static TextMeshProUGUI Label(Transform parent, string name, string key)
        {
            GameObject go = Wiring.MakeUI(name, parent);
            TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
            if (key != null)
            {
                LocalizedTextUI localized = go.AddComponent<LocalizedTextUI>();
                localized.TextMeshProUGUI = text;
                localized.LocalizedData = Localized(key);
            }
            return text;
        }

        public static LocalizedData Localized(string key)
        {
            LocalizedData data = new LocalizedData();
            data.SetKey(key);
            data.SetTableType(LocalizedTableType.UI);
            return data;
        }

        public static OutGameButtonUI Button(Transform parent, string key, string textKey, float x, float y)
        {
            GameObject go = Wiring.MakeUI(key, parent);
            RectTransform rect = go.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(300f, 60f);
            rect.anchoredPosition = new Vector2(x, y);
            go.AddComponent<Image>();
            OutGameButtonUI button = go.AddComponent<OutGameButtonUI>();
            button.Key = key;
            Wiring.Set(button, "selectRect", rect);
            button.buttonText = Label(go.transform, "Text", textKey);
            return button;
        }
    }
}
