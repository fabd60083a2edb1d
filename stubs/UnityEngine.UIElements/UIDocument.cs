// Stand-in for UI Toolkit's UIDocument and PanelSettings: a component holding its root element, panel
// settings and sorting order. Nothing is drawn and no input reaches the elements.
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
    }
}
