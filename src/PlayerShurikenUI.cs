/*
 * Presenter component that adds nothing to its MonoPresenter base class.
 */
using UnityEngine;

public class PlayerShurikenUI : MonoPresenter
{

}
