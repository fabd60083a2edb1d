/*
 * Splits an "event/value" string such as "Music/0.5" into a trimmed event name and a float. Input
 * that is empty, or that does not split into exactly two parts on '/', is ignored.
 */
using System;
using UnityEngine;

public class TimeLineSoundManager : MonoBehaviour
{
    public void HandleParameter(string input)
    {
        if (string.IsNullOrEmpty(input)) return;

        // "/"로 split
        var parts = input.Split('/');
        // "/" 기준으로 두 부분으로 나누어졌는지 확인
        if (parts.Length != 2)
        {
            return;
        }
        
        var eventName = parts[0].Trim();
        
        // A value that fails to parse leaves parameterValue at 0.
        float.TryParse(parts[1].Trim(), out var parameterValue);
    }
}
