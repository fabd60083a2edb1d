// Stand-in for the Input System's UI input module: holds the actions asset and the UI action references it is given.
// It stands on UIBehaviour (the uGUI stand-in has no BaseInputModule); pointer and navigation calls come from elsewhere.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : UIBehaviour
    {
        public InputActionReference move { get; set; }
        public InputActionReference submit { get; set; }
        public InputActionReference cancel { get; set; }
    }
}
