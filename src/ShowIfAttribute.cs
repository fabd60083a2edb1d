/*
 * Property attribute holding the condition names it was given.
 */
using UnityEngine;

public class ShowIfAttribute : PropertyAttribute
{
    public string[] Conditions { get; private set; }

    public ShowIfAttribute(params string[] conditions)
    {
        Conditions = conditions;
    }
}
