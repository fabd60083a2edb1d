// Stands in for the tutorial's prefabs and data made in the editor: the notice views and their item rows (loaded by
// key), the images among the key icons, the pop-up page view and the hub's notice canvas, a pop-up video clip, and the
// NoticeTable strings the notices and pages are localized from.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets.StandIn;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Start.Assets
{
    public static class TutorialAssets
    {
        public const string VideoKey = "Tutorial_DashVideo";

        // key, English, Korean, Japanese
        private static readonly string[,] Notices =
        {
            { "Notice_Jump", "Press {Key:Jump} to jump", "{Key:Jump} 점프", "{Key:Jump}でジャンプ" },
            { "Notice_Jump_Pad", "Press {Key:Jump} to jump\n{Image:Shuriken} then run", "{Key:Jump} 점프\n{Image:Shuriken} 달리기", "{Key:Jump}でジャンプ\n{Image:Shuriken}走る" },
            { "Notice_Swing", "{Key:Attack} Swing at him", "{Key:Attack} 베기", "{Key:Attack}で斬る" },
            { "PopUp_Title_1", "Attack", "공격", "攻撃" },
            { "PopUp_Text_1", "Swing your sword.", "칼을 휘두르세요.", "剣を振ろう。" },
            { "PopUp_Item_1", "{Key:Attack} Swing", "{Key:Attack} 베기", "{Key:Attack}斬る" },
            { "PopUp_Title_2", "Dash", "대시", "ダッシュ" },
            { "PopUp_Text_2", "Dash through.", "돌진하세요.", "駆け抜けよう。" },
            { "PopUp_Item_2", "{Key:Dash} Dash\nGo", "{Key:Dash} 대시\n가기", "{Key:Dash}ダッシュ\n行け" }
        };

        public static void Register()
        {
            Texts.AddStrings("NoticeTable", Notices);
            Texts.AddStrings("UITable", new[,] { { TutorialStage.AreaKey, "Time Trial", "타임 어택", "タイムアタック" } });
            Engine.BuildAsset(() =>
            {
                KeyIcons.Icons.commonIconDictionary["Shuriken"] = Icon("Icon_Shuriken");
                KeyIcons.Icons.commonIconDictionary["Icon_Attack"] = Icon("Icon_Attack");

                GameObject item = Item();
                AddressableRegistry.Register("TutorialHub_NoticeViewItem", item);
                AddressableRegistry.Register("NoticeItem", item);
                AddressableRegistry.Register("TutorialHub_NoticeView", NoticeView("TutorialHub_NoticeView", false).gameObject);
                AddressableRegistry.Register("Tutorial_PanelView", NoticeView("Tutorial_PanelView", false).gameObject);
                AddressableRegistry.Register(VideoKey, new VideoClip { name = VideoKey, length = 2.0 });
                return 0;
            });
        }

        private static Sprite Icon(string name)
        {
            Sprite sprite = Profiles.Blank();
            sprite.name = name;
            return sprite;
        }

        // One row of a notice: a key box (an icon, or its own text) and a text, each off until set.
        private static GameObject Item()
        {
            GameObject go = new GameObject("NoticeViewItem", typeof(RectTransform));
            NoticeViewItem item = go.AddComponent<NoticeViewItem>();
            item.LayoutElement = go.AddComponent<LayoutElement>();
            GameObject boxObject = Wiring.MakeUI("KeyBox", go.transform);
            ResizeWithText box = boxObject.AddComponent<ResizeWithText>();
            box.layoutElement = Wiring.Add<LayoutElement>(boxObject);
            box.image = Wiring.MakeUI("Icon", boxObject.transform).AddComponent<Image>();
            Wiring.Set(box, "boxImage", boxObject.AddComponent<Image>());
            Wiring.Set(box, "targetText", Ui.Label(boxObject.transform, "KeyText", null));
            item.KeyBox = box;
            item.Text = Ui.Label(go.transform, "Text", null);
            return go;
        }

        // A notice: its rows go under it; a world bubble has a canvas of its own (and loads "NoticeItem" rows).
        public static NoticeView NoticeView(string name, bool ownCanvas)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            NoticeView view = go.AddComponent<NoticeView>();
            Wiring.Set(view, "cg", group);
            Wiring.Set(view, "fitter", go.AddComponent<ContentSizeFitter>());
            if (ownCanvas)
            {
                Wiring.Set(view, "root", go.AddComponent<Canvas>());
            }
            return view;
        }

        // The hub's notice canvas: left, right and centre panels.
        public static TutorialHubUI HubUI()
        {
            GameObject go = new GameObject("TutorialHubUI", typeof(RectTransform));
            TutorialHubUI hubUI = go.AddComponent<TutorialHubUI>();
            Wiring.Set(hubUI, "canvasGroup", go.AddComponent<CanvasGroup>());
            Wiring.Set(hubUI, "leftPanel", Wiring.MakeUI("LeftPanel", go.transform).GetComponent<RectTransform>());
            Wiring.Set(hubUI, "rightPanel", Wiring.MakeUI("RightPanel", go.transform).GetComponent<RectTransform>());
            Wiring.Set(hubUI, "centerPanel", Wiring.MakeUI("CenterPanel", go.transform).GetComponent<RectTransform>());
            return hubUI;
        }

        // The pop-up page view: title, text, a picture or a video, item rows, page dots and the paging arrows.
        public static PopUpView PopUp()
        {
            GameObject go = new GameObject("TutorialPopUp", typeof(RectTransform));
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            PopUpView view = go.AddComponent<PopUpView>();
            Wiring.Set(view, "canvasGroup", group);
            Wiring.Set(view, "titleText", Ui.Label(go.transform, "Title", null));
            Wiring.Set(view, "descriptionText", Ui.Label(go.transform, "Description", null));
            Wiring.Set(view, "itemHolderRect", Wiring.MakeUI("Items", go.transform).GetComponent<RectTransform>());
            Wiring.Set(view, "contentImage", Wiring.MakeUI("Content", go.transform).AddComponent<Image>());
            GameObject buttons = Wiring.MakeUI("CloseButtons", go.transform);
            Wiring.Set(view, "buttonCanvasGroup", buttons.AddComponent<CanvasGroup>());
            Wiring.Set(view, "videoPlayer", Wiring.MakeUI("Video", go.transform).AddComponent<VideoPlayer>());
            Wiring.Set(view, "videoRawImage", Wiring.MakeUI("VideoImage", go.transform).AddComponent<RawImage>());
            Wiring.Set(view, "videoRenderTexture", new RenderTexture());
            Wiring.Set(view, "leftBtn", Arrow(go.transform, "Left"));
            Wiring.Set(view, "rightBtn", Arrow(go.transform, "Right"));
            Wiring.Set(view, "pageInfoContainer", Wiring.MakeUI("PageDots", go.transform).GetComponent<RectTransform>());
            GameObject dot = new GameObject("PageDot", typeof(RectTransform));
            dot.AddComponent<Image>();
            Wiring.Set(view, "pageIndicatorPrefab", dot);
            return view;
        }

        private static SelectableButtonUI Arrow(Transform parent, string name)
        {
            GameObject go = Wiring.MakeUI(name, parent);
            SelectableButtonUI button = go.AddComponent<SelectableButtonUI>();
            Wiring.Set(button, "selectRect", go.GetComponent<RectTransform>());
            return button;
        }

        // A page: localized title and text, per-device content (an icon name or "{Video:Key}") and item rows.
        public static PopUpPageData Page(int n, string content, string padContent)
        {
            return new PopUpPageData
            {
                titleLocKey = "PopUp_Title_" + n, descriptionLocKey = "PopUp_Text_" + n, contentID = content, gamepadContentID = padContent,
                items = new List<string> { "-" }, itemsLocKeys = new List<string> { "PopUp_Item_" + n }
            };
        }
    }
}
