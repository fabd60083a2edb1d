/*
 * Presenter component that adds nothing to its MonoPresenter base class.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

public class ShurikenSelectUI : MonoPresenter
{

}
