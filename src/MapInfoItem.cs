/*
 * Plays the map-name popup animation with text chosen by a localization key. While the object is
 * enabled, the animator speed follows the game's time scale.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MapInfoItem : MonoBehaviour, ITimeObject
{
    [SerializeField] private TextMeshProUGUI textTMP;
    
    [SerializeField] private Animator animator;

    [SerializeField] private LocalizedMultiStateTextUI localizedMultiStateTextUI;
    
    public void Show(string localizationKey)
    {
        gameObject.SetActive(true);

        localizedMultiStateTextUI.SetStateByKey(localizationKey);
        
        // Restarts the open animation from its first frame on layer 0, even if it is already
        // playing.
        animator.Play("MapInfoUI_Open", 0, 0f);
    }
    
    
    private void OnEnable()
    {
        GameManager.Instance.TimeManager.SubscribeTimeObject(transform, this, false);
    }
    private void OnDisable()
    {
        // Skips unsubscribing when no GameManager instance remains.
        if(GameManager.Instance == null)
            return;
        
        GameManager.Instance.TimeManager.DescribeTimeObject(transform);
    }
    
    public void OnTimeScaleChanged(float timeScale)
    {
        // Scales animation playback with the reported time scale, so a time scale of 0 freezes the
        // popup.
        animator.speed = timeScale;
    }
}
