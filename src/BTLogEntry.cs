/*
 * An immutable log record that pairs a message and a severity with the local time at which it was
 * created, and formats all three as one line of text.
 */
using System;
using UnityEngine;

public class BTLogEntry
{
    public DateTime TimeStamp { get; private set; }
    public string Message { get; private set; }
    public BTLogType LogType { get; private set; }

    public BTLogEntry(string message, BTLogType logType = BTLogType.Info)
    {
        this.Message = message;
        this.LogType = logType;
        this.TimeStamp = DateTime.Now;
    }

    public override string ToString()
    {
        // Renders as, for example, "[2024-01-05 14:03:09] [Info] message", with 24-hour time.
        return $"[{TimeStamp:yyyy-MM-dd HH:mm:ss}] [{LogType}] {Message}";
    }
}
