/*
 * Selectable UI element that also carries a text label.
 */
using TMPro;
using UnityEngine;

public class SelectableButtonUI : SelectableUI
{
    public TextMeshProUGUI buttonText;

}
