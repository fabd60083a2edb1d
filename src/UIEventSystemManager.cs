/*
 * Removes the submit, cancel and move actions from the InputSystemUIInputModule on the same
 * GameObject during Awake, and lets other code enable or disable that module.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

public class UIEventSystemManager : MonoBehaviour
{
    InputSystemUIInputModule inputModule;

    private void Awake()
    {
        inputModule = GetComponent<InputSystemUIInputModule>();

        if (inputModule == null)
        {
            Debug.LogWarning("[UIEventSystemManager] InputSystemUIInputModule not found on this GameObject");
            // Without the module, configuration is skipped and inputModule stays null, which
            // SetInputModuleEnabled checks.
            return;
        }

        ConfigureInputModule();
    }

    private void ConfigureInputModule()
    {
        // InputActions는 제거하여 마우스 이벤트만 처리하도록 설정
        inputModule.submit = null;
        inputModule.cancel = null;
        inputModule.move = null;

        Debug.Log("[UIEventSystemManager] InputSystemUIInputModule configured for mouse events only");
    }

    // InputModule을 동적으로 변경할 수 있는 메서드 (필요시 사용)
    public void SetInputModuleEnabled(bool enabled)
    {
        if (inputModule != null)
        {
            inputModule.enabled = enabled;
        }
    }
}
