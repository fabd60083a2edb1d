/*
 * On start, looks up the serialized product in the profile's productInfo dictionary and sets the
 * video clip and the name and description texts from it; if the product has no entry, the UI keeps
 * its scene values.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Video;
using TMPro;

public class ShopStand : MonoBehaviour
{
    
    [SerializeField] private ProductInfo.Product product;
    [Space(10)]
    [Header("init setting")]
    [SerializeField] private ShopStandProfile profile;
    public GameObject videoCanvas;
    public VideoPlayer videoPlayer;
    public TextMeshProUGUI productName;
    public TextMeshProUGUI description;

    private void Start()
    {
        if (profile.productInfo.TryGetValue(product, out ProductInfo info))
        {
            videoPlayer.clip = info.videoClip;
            productName.text = info.name;
            description.text = info.description;
        }
    }
    
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
