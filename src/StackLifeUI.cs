/*
 * Presenter for a row of life icons. It holds a clamped current life and a maximum life, and
 * StackLifeUIElement rebuilds and recolors the icons from them.
 */
using UnityEngine;

public class StackLifeUI : MonoPresenter
{
    [SerializeField] private StackLifeUIElement stackLifeUIElement = new StackLifeUIElement();
    public int MaxLife { get; private set; }
    public int CurrentLife { get; private set; }
    
    public void Initialize(int maxLife)
    {
        AddView(stackLifeUIElement);
        // The icons are created as children of this object.
        stackLifeUIElement.Init(transform, maxLife);
        SetMaxLife(maxLife);
    }
    
    public void SetLife(int _life)
    {
        // For example, with MaxLife 5, a value of 7 stores 5 and -1 stores 0.
        CurrentLife = Mathf.Clamp(_life, 0, MaxLife);
        OnViewUpdated();
    }
    
    public void SetMaxLife(int _maxLife)
    {
        MaxLife = _maxLife;
        CurrentLife = MaxLife;
        SetLife(MaxLife);
    }
}
