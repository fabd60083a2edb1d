/*
 * Shows a shuriken charge as the alpha of this object's Image. An amount clamped to 0–MaxValue
 * maps linearly to 0–1 opacity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerShurikenUIItem : MonoBehaviour
{
    public float MaxValue;
    private Image ShurikenImage;

    private float CurrentValue;
    [SerializeField] private float ActiveTime;

    private void Awake()
    {
        this.ShurikenImage = this.GetComponent<Image>();
    }

    IEnumerator Start()
    {
        ShurikenImage.color = new Color(1,1,1,0);
        // Uses a real-time wait, so the 0.3 s hidden delay is not affected by the time scale.
        yield return new WaitForSecondsRealtime(0.3f);
        ShurikenImage.color = new Color(1,1,1,1);
    }

    public void UpdateUI(float value)
    {
        // value is a change, not a new total. For example, with MaxValue 4, a current amount of 1
        // and value 2, the amount becomes 3 and the alpha 0.75.
        CurrentValue = Mathf.Clamp(CurrentValue + value, 0, MaxValue);
        float fillValue = CurrentValue / MaxValue;
        float numberUpdate = Mathf.Lerp(0, 1, fillValue);

        var color = ShurikenImage.color;
        color.a = numberUpdate;
        ShurikenImage.color = color;
    }

    public void Fill()
    {
        this.CurrentValue = MaxValue;
        // A zero change just refreshes the alpha from the new full amount.
        this.UpdateUI(0);
    }

    public float IsFull()
    {
        // Zero when full and negative below full, because the amount is clamped to MaxValue.
        return CurrentValue - MaxValue;
    }

    public bool IsEmpty()
    {
        return CurrentValue <= 0;
    }
}
