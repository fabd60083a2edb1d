using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

/// <summary>
/// Cycles an enum setting to its next declared value, wrapping from the last back to the first, and
/// writes the formatted text onto an OutGameButtonUI.
/// </summary>
public class CycleEnumCommand<TData,TEnum> : SettingCommand<TData> where TEnum : System.Enum
{
    private readonly System.Func<TData,TEnum> _getter;
    private readonly System.Action<TData,TEnum> _setter;
    private readonly System.Func<TEnum,string> _textFormatter;
    private readonly System.Action<TEnum> _onChanged;

    public CycleEnumCommand(
        System.Func<TData,TEnum> getter,
        System.Action<TData,TEnum> setter,
        System.Func<TEnum,string> textFormatter = null,
        System.Action<TEnum> onChanged = null)
    {
        _getter = getter;
        _setter = setter;
        // With no formatter the button shows the enum member's name as declared.
        _textFormatter = textFormatter ?? (val => val.ToString());
        _onChanged = onChanged;
    }

    public override void Execute(SelectableUI ui, TData data)
    {
        var values = (TEnum[])System.Enum.GetValues(typeof(TEnum));
        // A value not found among the declared members gives IndexOf -1, so the cycle restarts at
        // the first member. With 3 members at index 2, (2 + 1) % 3 = 0 wraps to the start.
        var idx = (System.Array.IndexOf(values, _getter(data)) + 1) % values.Length;
        var newVal = values[idx];

        // The setter runs before the text update and the callback, so both see the new value.
        _setter(data, newVal);

        if (ui is OutGameButtonUI oBtn)
            oBtn.buttonText.text = _textFormatter(newVal);

        _onChanged?.Invoke(newVal);
    }

    public override void Sync(SelectableUI ui, TData data)
    {
        if (ui is OutGameButtonUI oBtn)
            oBtn.buttonText.text = _textFormatter(_getter(data));
    }
}


public class ActionCommand<TData> : SettingCommand<TData>
{
    private readonly System.Action<SelectableUI,TData> _executeAction;
    private readonly System.Action<SelectableUI,TData> _syncAction;

    public ActionCommand(
        System.Action<SelectableUI,TData> executeAction,
        System.Action<SelectableUI,TData> syncAction = null)
    {
        _executeAction = executeAction;
        // An empty delegate stands in for a missing sync action, so Sync does nothing for settings
        // that show no state.
        _syncAction = syncAction ?? delegate { };
    }

    public override void Execute(SelectableUI ui, TData data) => _executeAction?.Invoke(ui, data);
    public override void Sync   (SelectableUI ui, TData data) => _syncAction?.Invoke(ui, data);
}


/// <summary>
/// Runs an arbitrary action, then refreshes the button text from the data, so the label always
/// reflects what the action left behind.
/// </summary>
public class CustomTextCommand<TData> : SettingCommand<TData>
{
    private readonly System.Action<SelectableUI,TData> _executeAction;
    private readonly System.Func<TData,string> _textGetter;

    public CustomTextCommand(
        System.Action<SelectableUI,TData> executeAction,
        System.Func<TData,string> textGetter)
    {
        _executeAction = executeAction;
        _textGetter    = textGetter;
    }

    public override void Execute(SelectableUI ui, TData data)
    {
        _executeAction?.Invoke(ui, data);

        if (ui is OutGameButtonUI oBtn)
            oBtn.buttonText.text = _textGetter(data);
    }

    public override void Sync(SelectableUI ui, TData data)
    {
        if (ui is OutGameButtonUI oBtn)
            oBtn.buttonText.text = _textGetter(data);
    }
}

/// <summary>
/// 설정 항목별 명령을 관리하는 레지스트리
/// 새로운 설정 항목을 추가할 때 이 클래스에 등록만 하면 됨 (OCP 준수)
/// </summary>
public class SettingRegistry<TData>
{
    private readonly Dictionary<string, SettingCommand<TData>> _commands = new Dictionary<string, SettingCommand<TData>>();
    
    /// <summary>
    /// 설정 명령을 레지스트리에 등록
    /// </summary>
    /// <param name="key">설정 항목의 고유 키</param>
    /// <param name="command">실행할 명령</param>
    public void Register(string key, SettingCommand<TData> command)
    {
        // Registering an existing key replaces the earlier command instead of throwing.
        _commands[key] = command;
    }
    
    /// <summary>
    /// 특정 설정 항목의 명령을 실행
    /// </summary>
    /// <param name="key">설정 항목 키</param>
    /// <param name="ui">관련 UI</param>
    /// <param name="data">설정 데이터</param>
    public void Execute(string key, SelectableUI ui, TData data)
    {
        if (_commands.TryGetValue(key, out var command))
        {
            command.Execute(ui, data);
        }
        else
        {
            // An unknown key only logs a warning; the click is otherwise ignored.
            UnityEngine.Debug.LogWarning($"[SettingRegistry] 설정 키 '{key}'가 등록되지 않았습니다.");
        }
    }
    
    /// <summary>
    /// 모든 UI를 현재 데이터와 동기화
    /// </summary>
    /// <param name="buttons">UI 목록</param>
    /// <param name="data">설정 데이터</param>
    public void SyncAll(List<SelectableUI> buttons, TData data)
    {
        foreach (var selectable in buttons)
        {
            // Null list entries are skipped. UI whose key has no command keeps its current
            // display.
            if (selectable == null) continue;
            var key = selectable.Key;
            
            if (_commands.TryGetValue(key, out var command))
            {
                command.Sync(selectable, data);
            }
        }
    }
    
    /// <summary>
    /// 특정 UI만 동기화
    /// </summary>
    /// <param name="key">설정 항목 키</param>
    /// <param name="ui">관련 UI</param>
    /// <param name="data">설정 데이터</param>
    public void Sync(string key, SelectableUI ui, TData data)
    {
        // A null key or UI is rejected; a key with no command is silently ignored.
        if (key == null || ui == null) return;

        if (_commands.TryGetValue(key, out var command))
        {
            command.Sync(ui, data);
        }
    }
}
