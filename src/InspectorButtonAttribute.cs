/*
 * Property attribute for methods carrying a method name, a button label and an optional title. The
 * parameterless constructor leaves Title null.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class InspectorButtonAttribute : PropertyAttribute
{
    public string MethodName { get; private set; }
    public string ButtonName { get; private set; }
    public string Title { get; private set; }

    public InspectorButtonAttribute()
    {
        MethodName = "";
        ButtonName = "";
    }

    public InspectorButtonAttribute(string mathodName, string buttonName, string title = "")
    {
        MethodName = mathodName;
        ButtonName = buttonName;
        Title = title;
    }
}
