/*
 * Property attribute naming the foldout group, and optional title, under which a field is shown,
 * as the Blackboard fields use it.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class FoldoutGroupAttribute : PropertyAttribute
{
    public string GroupName { get; private set; }
    public string Title { get; private set; }

    public FoldoutGroupAttribute(string groupName, string title = "")
    {
        GroupName = groupName;
        Title = title;
    }
}
