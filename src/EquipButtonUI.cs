/*
 * Selectable button with an equipped state, shown as a colored outline. While equipped, ordinary
 * selection changes are ignored.
 */
using DG.Tweening;
using UnityEngine;

public class EquipButtonUI : SelectableButtonUI
{
    public Color EquippedColor { get; set; } = Color.yellow;
    public bool IsEquipped { get; private set; }

    public void SetEquipState(bool isEquipped)
    {
        // When the button is not Enabled, the equip state stays unchanged, so ResetButton has no
        // effect either.
        if (!Enabled) return;
        IsEquipped = isEquipped;
        colorTween?.Kill();
        
        if (IsEquipped)
        {
            nowMaterial.EnableKeyword("OUTBASE_ON");
            nowMaterial.SetColor("_OutlineColor", EquippedColor);
        }
        else
        {
            nowMaterial.DisableKeyword("OUTBASE_ON");
        }
    }

    public override void Selected(bool isSelected)
    {
        if (IsEquipped) return;
        base.Selected(isSelected);
    }

    public void ResetButton()
    {
        SetEquipState(false);
    }
}
