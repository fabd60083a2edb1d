/*
 * View that builds one Image icon per life from a prefab. When StackLifeUI updates, it colors
 * icons for remaining lives white and icons for lost lives gray.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StackLifeUIElement : View
{
    [SerializeField] private GameObject stackElement;
    private List<Image> lifeImages = new List<Image>();
    private int maxLife;
    
    public void Init(Transform parent, int _maxLife)
    {
        maxLife = _maxLife;
        
        // Destroys icons from an earlier Init, so re-initializing replaces the row instead of
        // adding to it.
        for (int i = 0; i < lifeImages.Count; i++)
        {
            Object.Destroy(lifeImages[i].gameObject);
        }
        
        lifeImages.Clear();
        
        for (int i = 0; i < maxLife; i++)
        {
            // The prefab's root must carry an Image component.
            Image sliderElement = Object.Instantiate(stackElement, parent).GetComponent<Image>();
            sliderElement.color = Color.white;
            lifeImages.Add(sliderElement);
        }
    }
    
    public override void OnUpdate<T>(T presenter)
    {
        base.OnUpdate(presenter);
        
        if (presenter is StackLifeUI stackLifeUI)
        {
            // Loops up to the count given to Init, which matches the number of icons created.
            for (int i = 0; i < maxLife; i++)
            {
                // Indices from CurrentLife upward turn gray; e.g. 5 lives and CurrentLife 3 gray
                // indices 3 and 4. Indices below CurrentLife are set white again.
                if (i > stackLifeUI.CurrentLife - 1)
                {
                    lifeImages[i].color = Color.gray;
                }
                else
                {
                    lifeImages[i].color = Color.white;
                }
            }
        }
    }
}
