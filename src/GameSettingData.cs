using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity saves every private field below; property setters are the only path that
/// raises SettingChanged, the Reset methods write fields directly and raise it once per group.
/// </summary>
[System.Serializable]
public class GameSettingData : Model
{
    //==================================================
    // [게임 플레이]
    //==================================================
    [SerializeField] private bool mouseDirAttack;             // 마우스 방향으로 공격할지
    public bool MouseDirAttack
    {
        get => mouseDirAttack;
        set
        {
            mouseDirAttack = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    [SerializeField] private float cameraShakeLevel;              // 카메라 진동 세기
    [SerializeField] private CameraShakeSetting cameraShakeSetting;   // 카메라 진동 정도 설정

    [SerializeField] private float gamepadVibeAmount = 1f;          // 패드 진동 정도
    [SerializeField] private float gamePadDeadZoneSensitivity = 1;  // 패드 민감도

    /// <summary> 카메라 진동 크기 </summary>
    public float CameraShakeLevel
    {
        get => cameraShakeLevel;
        set
        {
            // Changes under 0.01 are ignored and raise no event, so slider jitter does not spam
            // listeners; the same tolerance guards every float setter.
            if (Math.Abs(cameraShakeLevel - value) < 0.01f) return;

            cameraShakeLevel = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    /// <summary> 카메라 진동 설정 </summary>
    public CameraShakeSetting CameraShakeSetting
    {
        get => cameraShakeSetting;
        set
        {
            cameraShakeSetting = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    /// <summary> 패드 진동 세기 </summary>
    public float GamepadVibeAmount
    {
        get => gamepadVibeAmount;
        set
        {
            if (Math.Abs(gamepadVibeAmount - value) < 0.01f) return;

            gamepadVibeAmount = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    /// <summary> 패드 민감도 </summary>
    public float GamePadDeadZoneSensitivity
    {
        get => gamePadDeadZoneSensitivity;
        set
        {
            if (Math.Abs(gamePadDeadZoneSensitivity - value) < 0.01f) return;

            // Stored value is always kept in 0..1, e.g. 1.4 is stored as 1. The tolerance check
            // runs on the raw value first, so an out-of-range value close to the current one is
            // dropped.
            gamePadDeadZoneSensitivity = Mathf.Clamp01(value);
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    //--------------------------------------------------
    // [그래픽/화면]
    //--------------------------------------------------
    [SerializeField] private float brightness;               // 화면 밝기
    [SerializeField] private ScreenMode screenMode;  // 전체/창/창전체 화면 설정
    [SerializeField] private int screenResolutionIndex; // 화면 해상도 인덱스
    [SerializeField] private bool vSyncOn;                   // 수직 동기화
    [SerializeField] private FrameLimit frameLimit;  // 프레임 제한
    
    public const int DefaultScreenResolutionIndex = 4;

    /// <summary> 화면 모드 </summary>
    public ScreenMode ScreenMode
    {
        get => screenMode;
        set
        {
            screenMode = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    /// <summary> 화면 밝기 </summary>
    public float Brightness
    {
        get => brightness;
        set
        {
            if (Math.Abs(brightness - value) < 0.01f) return;

            brightness = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    //--------------------------------------------------
    // [사운드] - FMOD Bus
    //--------------------------------------------------
    [SerializeField] private float masterVolume = 0.7f;
    [SerializeField] private float musicVolume = 0.7f;
    [SerializeField] private float sfxVolume = 0.7f;

    /// <summary> 마스터 볼륨 </summary>
    public float MasterVolume
    {
        get => masterVolume;
        set
        {
            // Master volume has no player of its own; both players are re-sent their own volume so
            // they can recombine it with the new master value.
            if (Math.Abs(masterVolume - value) < 0.01f) return;
            masterVolume = value;

            // BGM (마스터 볼륨 반영): BGMManager	→ MusicVolume * MasterVolume
            Singleton<BGMManager>.Instance.SetBGMVolume(musicVolume);

            // SFX (마스터 볼륨 반영): FmodSfxPool	→ SfxVolume   * MasterVolume
            Singleton<FmodSfxPool>.Instance.SetSFXVolume(sfxVolume);
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    /// <summary> 음악 볼륨 </summary>
    public float MusicVolume
    {
        get => musicVolume;
        set
        {
            if (Math.Abs(musicVolume - value) < 0.01f) return;

            musicVolume = value;
            // Only the music player is updated; sound effects keep their volume.
            Singleton<BGMManager>.Instance.SetBGMVolume(musicVolume);   // BGM	    → MusicVolume * MasterVolume
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    /// <summary> 효과음 볼륨 </summary>
    public float SfxVolume
    {
        get => sfxVolume;
        set
        {
            if (Math.Abs(sfxVolume - value) < 0.01f) return;

            sfxVolume = value;
            Singleton<FmodSfxPool>.Instance.SetSFXVolume(sfxVolume);        // SFX	    → SfxVolume   * MasterVolume
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    //==================================================
    // [그래픽/화면]
    //==================================================
    /// <summary> 화면 해상도 인덱스 </summary>
    public int ScreenResolutionIndex
    {
        get => screenResolutionIndex;
        set
        {
            screenResolutionIndex = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    /// <summary> VSync </summary>
    public bool VSyncOn
    {
        get => vSyncOn;
        set
        {
            vSyncOn = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    /// <summary> 프레임 제한 </summary>
    public FrameLimit FrameLimit
    {
        get => frameLimit;
        set
        {
            frameLimit = value;
            OnEvent(ModelEventType.SettingChanged);
        }
    }

    //==================================================
    // [초기화]
    //==================================================

    /// <summary> 모든 설정을 기본값으로 초기화 </summary>
    public void ResetToDefault()
    {
        // Each reset raises SettingChanged on its own, so listeners are told three times, in
        // video, audio, gameplay order.
        ResetVideoSetting();
        ResetAudioSetting();
        ResetGamePlaySetting();
        
        // 언어처럼 UI가 안보내는 설정들은 여기서 보냄
        GameSettingManager.InitLanguage();
    }

    /// <summary> 게임 플레이 설정 초기화 </summary>
    public void ResetGamePlaySetting()
    {
        // Fields are written directly to skip the setters' tolerance checks and per-field events.
        // The default dead zone 0.7 differs from the field initializer 1.
        mouseDirAttack = true;
        cameraShakeLevel = 2f;
        cameraShakeSetting = CameraShakeSetting.Full;
        gamepadVibeAmount = 1f;
        gamePadDeadZoneSensitivity = 0.7f;

        OnEvent(ModelEventType.SettingChanged);    
    }

    /// <summary> 사운드 설정 초기화 </summary>
    public void ResetAudioSetting()
    {
        // Unlike the volume setters, this reset does not push the new values to the music or
        // sound-effect players; only the SettingChanged event carries them.
        masterVolume = 0.7f;
        musicVolume = 0.7f;
        sfxVolume = 0.7f;

        OnEvent(ModelEventType.SettingChanged);
    }

    /// <summary> 그래픽 설정 초기화 </summary>
    public void ResetVideoSetting()
    {
        screenMode = ScreenMode.FullScreen;
        // Camera shake is also reset by the gameplay reset; both set it to Full.
        cameraShakeSetting = CameraShakeSetting.Full;
        // Default index is 4; whether it exists in the resolution list is not checked here.
        screenResolutionIndex = DefaultScreenResolutionIndex;
        brightness = 0.5f;
        frameLimit = FrameLimit.None;
        vSyncOn = true;

        OnEvent(ModelEventType.SettingChanged);
    }
}
