/*
 * Loads, applies and saves the game settings. InitializeAsync first loads the ScreenResolution
 * list through Addressables, then loads the saved GameSettingData with Easy Save (or resets it to
 * defaults), registers it as a model and raises SettingChanged on it. OnModelEvented handles
 * SettingChanged from that data by pushing every value to the screen, VSync, brightness, frame
 * rate, audio volumes and deadzone, and then saves the data again. The static language helpers
 * pick a localization locale from the system language.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

[Serializable]
public class GameSettingManager : Presenter
{
    public GameSettingData GameSettingData { get; private set; } = new GameSettingData();

    private const string GameSettingDataPath = "GameSettingData";
    private const string GameSettingDataKey = "GameSettingDataKey";
    
    public SceneReferenceData MainMenuScene;
    public SceneReferenceData FirstGameScene;
    public SceneReferenceData FirstGamePlayScene;
    public ScreenResolution screenResolutionData;
    /// <summary>
    /// The returned task is not awaited, so the settings are applied some time after this method
    /// returns.
    /// </summary>
    public void Initialize()
    {
        InitializeAsync();
    }

    public async Task InitializeAsync()
    {
        var handle = Addressables.LoadAssetAsync<ScreenResolution>("ScreenResolutionData");
        await handle.Task;

        // On failure, screenResolutionData keeps its serialized value and only an error is logged;
        // the settings are still loaded and applied below.
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            screenResolutionData = handle.Result;
        }
        else
        {
            Debug.LogError($"Failed to load ScreenResolution: {handle.OperationException}");
        }

        LoadGameSettingData();

        GameSettingData.OnEvent(ModelEventType.SettingChanged);
    }

    private void LoadGameSettingData()
    {
        if (GetGameSettingDataExist())
        {
            // Replaces the property's object, so the default instance created at construction is
            // dropped and AddModel registers the loaded one.
            GameSettingData = ES3.Load<GameSettingData>(GameSettingDataKey, GameSettingDataPath);
        }
        else
        {
            // Without a saved key (no file, or a file without it) the defaults are set.
            GameSettingData.ResetToDefault();
        }
        AddModel(GameSettingData);
    }

    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        var data = model as GameSettingData;
        if (data == null) return;

        if (modelEventType == ModelEventType.SettingChanged)
        {
            SetScreenMode(data.ScreenMode, data.ScreenResolutionIndex);
            SetVSync(data.VSyncOn);
            SetBrightness(data.Brightness);
            // FrameLimit.None maps to -1, Unity's value for the platform default rate; any other
            // member's numeric value becomes the frame cap, e.g. a member whose value is 60 caps
            // the game at 60 frames per second.
            Application.targetFrameRate = data.FrameLimit == FrameLimit.None ? -1 : (int)data.FrameLimit;
            Singleton<BGMManager>.Instance.SetBGMVolume(data.MusicVolume);
            Singleton<FmodSfxPool>.Instance.SetSFXVolume(data.SfxVolume);
            GamePlaySettingUI.ApplyCurrentDeadzoneSetting();

            // In Window mode this sets the same windowed size that SetScreenMode already set, and
            // in both full-screen modes SetResolution does nothing. The index must still lie
            // within the resolutions list in every mode, because the list lookup happens before
            // the mode is checked.
            SetResolution(screenResolutionData.resolutions[data.ScreenResolutionIndex].width, screenResolutionData.resolutions[data.ScreenResolutionIndex].height, data.ScreenMode);

            // 설정값 설정할 때 마다 저장
            ES3.Save(GameSettingDataKey, GameSettingData, GameSettingDataPath);
        }
    }


    private void SetScreenMode(ScreenMode screenMode, int resolutionIndex)
    {
        Resolution systemResolution = Screen.currentResolution; // 최대해상도
        // Both full-screen modes use the monitor's current resolution; only Window mode reads the
        // list entry at resolutionIndex.
        switch (screenMode)
        {
            case ScreenMode.FullScreen:
                Screen.SetResolution(systemResolution.width, systemResolution.height, FullScreenMode.ExclusiveFullScreen);
                break;
            case ScreenMode.Window:
                ResolutionOption resolution = screenResolutionData.resolutions[resolutionIndex];
                Screen.SetResolution(resolution.width, resolution.height, FullScreenMode.Windowed);
                break;
            case ScreenMode.FullScreenWindow:
                Screen.SetResolution(systemResolution.width, systemResolution.height, FullScreenMode.FullScreenWindow);
                break;
        }
    }

    public void SetResolution(int width, int height, ScreenMode screenMode)
    {
        switch (screenMode)
        {
            case ScreenMode.FullScreen:
            case ScreenMode.FullScreenWindow:
                break;
            case ScreenMode.Window:
                Screen.SetResolution(width, height, FullScreenMode.Windowed);
                break;
        }
    }

    public void SetVSync(bool isVSync)
    {
        if (isVSync)
        {
            QualitySettings.vSyncCount = 1;
        }
        else
        {
            QualitySettings.vSyncCount = 0;
        }
    }

    /// <summary>
    /// Maps the setting to a shake multiplier: Full gives 1, Half 0.5 and Off 0, and any other
    /// value falls back to 1.
    /// </summary>
    public float GetCameraShakeSetting()
    {
        switch (GameSettingData.CameraShakeSetting)
        {
            case CameraShakeSetting.Full:
                return 1f;
            case CameraShakeSetting.Half:
                return 0.5f;
            case CameraShakeSetting.Off:
                return 0f;
            default:
                return 1f; // Default case, though it should never happen
        }
    }

    public float GetBGMVolume()
    {
        // The effective level is master times music, e.g. 0.8 × 0.5 = 0.4.
        return GameSettingData.MasterVolume * GameSettingData.MusicVolume;
    }

    public float GetSFXVolume()
    {
        return GameSettingData.MasterVolume * GameSettingData.SfxVolume;
    }

    public float GetMasterVolume()
    {
        return GameSettingData.MasterVolume;
    }

    public void SetBrightness(float brightness)
    {
        Singleton<VolumeManager>.Instance.SetBrightness(brightness);
    }

    public bool GetGameSettingDataExist()
    {
        // Both checks are needed: the file must exist and it must also contain the settings key.
        return ES3.FileExists(GameSettingDataPath) && ES3.KeyExists(GameSettingDataKey, GameSettingDataPath);
    }

    public static void InitLanguage()
    {
        SystemLanguage language = Application.systemLanguage;
        string languageCode = "en"; // 기본값은 영어

        // Only Japanese and Korean get their own codes; every other system language keeps English.
        switch (language)
        {
            case SystemLanguage.Japanese:
                languageCode = "ja";
                break;
            case SystemLanguage.Korean:
                languageCode = "ko";
                break;
            default:
                break;
        }
        SetLanguage(languageCode);
    }

    public static void SetLanguage(string languageCode)
    {
        var locales = LocalizationSettings.AvailableLocales.Locales;
        Locale targetLocale = null;

        // Linear search for an exact match of the identifier code, where the first match wins;
        // equality is exact, so "ja" would not match a locale coded "ja-JP".
        foreach (var locale in locales)
        {
            if (locale.Identifier.Code == languageCode)
            {
                targetLocale = locale;
                break;
            }
        }

        if (targetLocale != null)
        {
            LocalizationSettings.SelectedLocale = targetLocale;
        }
        else
        {
            Debug.Log($"{languageCode} 언어팩이 없습니다. 기본 언어로 설정합니다.");
            // Falls back to English once; a missing English locale ends the search.
            if (languageCode != "en")
            {
                SetLanguage("en");
            }
        }
    }
}
