// Stand-in for UI Toolkit's UIDocument and PanelSettings: a component holding its root element, panel
// settings and sorting order. Nothing is drawn; a left click reaches the elements under the pointer.
using UnityEngine.InputSystem;
using UnityEngine.StandIn;

namespace UnityEngine.UIElements
{
    public class PanelSettings : ScriptableObject
    {
    }

    public class UIDocument : MonoBehaviour
    {
        [SerializeField] private PanelSettings m_PanelSettings;
        private VisualElement root;

        public PanelSettings panelSettings
        {
            get { return m_PanelSettings; }
            set { m_PanelSettings = value; }
        }

        public float sortingOrder { get; set; }

        public VisualElement rootVisualElement
        {
            get
            {
                if (root == null)
                {
                    root = new VisualElement { name = gameObject.name + "-container" };
                }
                return root;
            }
        }

        // Each frame every enabled document lays its tree out over the screen (the panel's y runs down from the
        // top); when the left mouse button goes down, the deepest visible element under the pointer that takes
        // picking is clicked.
        [LoopHook(LoopPhase.Update)]
        private static void LayOutAndClick()
        {
            Mouse mouse = Mouse.current;
            bool click = mouse != null && mouse.leftButton.wasPressedThisFrame;
            Vector2 screen = mouse != null ? mouse.position.ReadValue() : Vector2.zero;
            Vector2 point = new Vector2(screen.x, Screen.height - screen.y);
            foreach (UIDocument document in FindObjectsOfType<UIDocument>())
            {
                if (document.enabled && document.root != null)
                {
                    document.root.Layout(0f, 0f, Screen.width);
                    if (click)
                    {
                        document.root.Pick(point)?.Click();
                    }
                }
            }
        }
    }
}
