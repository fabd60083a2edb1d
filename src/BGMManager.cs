/*
 * Keeps the game's FMOD music state in a singleton. Start creates and starts three long-lived
 * instances (reverb, ambient and a death snapshot) from the BGMProfile keys "Reverb", "Ambient"
 * and "DieSnapShot", while CurrentBGM holds whichever music event is playing. Trigger components
 * push parameter values into these instances, and ChangeBGMEvent either swaps the music or retunes
 * it. The parameter, play and stop methods return early when their instance is not valid. All
 * instances are stopped and released when the object is destroyed or the application quits.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using UTime = UnityEngine.Time;

public class BGMManager : Singleton<BGMManager>
{
    public BGMProfile BGMProfile;
    /// <summary>
    /// Holds a null handle while no music plays; StopBGM resets it to default after releasing the
    /// instance.
    /// </summary>
    public EventInstance CurrentBGM { get; private set; }
    private EventInstance Reverb;
    public EventInstance DieSnapShot;
    private EventInstance Ambient;

    void Start()
    {
        BGMProfile.bgmInfo.TryGetValue("Reverb" ,out EventReference reverb);
        Reverb = RuntimeManager.CreateInstance(reverb);
        Reverb.start();
        
        BGMProfile.bgmInfo.TryGetValue("Ambient", out EventReference ambient);
        Ambient = RuntimeManager.CreateInstance(ambient);
        Ambient.start();
        
        BGMProfile.bgmInfo.TryGetValue("DieSnapShot", out EventReference snapShot);
        DieSnapShot = RuntimeManager.CreateInstance(snapShot);
        DieSnapShot.start();
        
        
        // Applies the saved music volume once the instances exist; SetBGMVolume uses the same
        // factor for the ambient bus.
        SetBGMVolume(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.MusicVolume);
    }
    
    /// <summary>
    /// Sets every parameter declared on the ambient event's description back to 0. For example, an
    /// event with three parameters gets three setParameterByName calls.
    /// </summary>
    public void ResetAmbience()
    {
        if (!Ambient.isValid()) return;
        
        Ambient.getDescription(out EventDescription description);
        description.getParameterDescriptionCount(out int count);
        for (int i = 0; i < count; i++)
        {
            description.getParameterDescriptionByIndex(i, out PARAMETER_DESCRIPTION parameter);
            
            Ambient.setParameterByName(parameter.name, 0f);
        }
    }
    
    /// <summary>
    /// Works like ResetAmbience, but on the reverb instance.
    /// </summary>
    public void ResetReverb()
    {
        if (!Reverb.isValid()) return;
        
        Reverb.getDescription(out EventDescription description);
        description.getParameterDescriptionCount(out int count);
        for (int i = 0; i < count; i++)
        {
            description.getParameterDescriptionByIndex(i, out PARAMETER_DESCRIPTION parameter);
            
            Reverb.setParameterByName(parameter.name, 0f);
        }
    }
    
    /// <summary>
    /// Only the listed names change; parameters missing from the dictionary keep their current
    /// values.
    /// </summary>
    public void ChangeAmbientParameter(Dictionary<string, float> parameters)
    {
        if (!Ambient.isValid()) return;
        
        foreach (var parameter in parameters)
        {
            Ambient.setParameterByName(parameter.Key, parameter.Value);
        }
    }
    public void ChangeReverbParameter(Dictionary<string, float> parameters)
    {
        if (!Reverb.isValid()) return;
        
        foreach (var parameter in parameters)
        {
            Reverb.setParameterByName(parameter.Key, parameter.Value);
        }
    }

    /// <summary>
    /// If reference names the event already playing (its GUID matches the current description's
    /// ID), only the parameters are updated and the music goes on without restarting. Otherwise the
    /// old instance fades out and is released, and a new one is created, given its parameters and
    /// then started, so it begins with those values. A null reference changes nothing.
    /// </summary>
    public void ChangeBGMEvent(EventReference reference, Dictionary<string, float> parameters = null)
    {
        if (reference.IsNull) return;
        
        if (CurrentBGM.isValid())
        {
            CurrentBGM.getDescription(out var description);
            description.getID(out var id);

            if (reference.Guid == id)
            {
                ChangeBGMParameter(parameters);
                return;
            }
        }
        
        StopBGM();
        CurrentBGM = RuntimeManager.CreateInstance(reference);
        ChangeBGMParameter(parameters);
        PlayBGM();
    }

    /// <summary>
    /// With null parameters, every parameter of the current event is set to 1. With a dictionary,
    /// only its entries are set, so an empty dictionary changes nothing.
    /// </summary>
    private void ChangeBGMParameter(Dictionary<string, float> parameters)
    {
        if (!CurrentBGM.isValid()) return;
        
        if(parameters == null)
        {
            CurrentBGM.getDescription(out var description);
            description.getParameterDescriptionCount(out int count);
            
            for (int i = 0; i < count; i++)
            {
                description.getParameterDescriptionByIndex(i, out PARAMETER_DESCRIPTION parameter);
                
                CurrentBGM.setParameterByName(parameter.name, 1f);
            }
            return;
        }
        
        foreach (var parameter in parameters)
        {
            CurrentBGM.setParameterByName(parameter.Key, parameter.Value);
        }
    }

    private void PlayBGM()
    {
        if (CurrentBGM.isValid())
        {
            CurrentBGM.start();
        }
    }

    /// <summary>
    /// Fades out by default, then releases the instance and resets the property, so PlayBGM and
    /// ChangeBGMEvent see no current music.
    /// </summary>
    public void StopBGM(STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
    {
        if (CurrentBGM.isValid())
        {
            CurrentBGM.stop(stopMode);
            CurrentBGM.release();
            CurrentBGM.clearHandle();
            CurrentBGM = default;
        }
    }

    /// <summary>
    /// Both the BGM and AMB buses get volume times master volume; for example, 0.8 music and 0.5
    /// master give 0.4 on each bus.
    /// </summary>
    public void SetBGMVolume(float volume)
    {
        Bus bgm = RuntimeManager.GetBus("bus:/BGM");
        bgm.setVolume(volume * Singleton<GameManager>.Instance.GameSettingManager.GetMasterVolume());
        Bus ambient = RuntimeManager.GetBus("bus:/AMB");
        ambient.setVolume(volume * Singleton<GameManager>.Instance.GameSettingManager.GetMasterVolume());
    }
    
    private void OnDestroy()
    {
        CleanAppQuit();
    }

    private void OnApplicationQuit()
    {
        CleanAppQuit();
    }

    /// <summary>
    /// Called from both OnDestroy and OnApplicationQuit. Each instance is stopped with fade-out and
    /// released only while its handle is valid.
    /// </summary>
    private void CleanAppQuit()
    {
        if (CurrentBGM.isValid())
        {
            CurrentBGM.stop(STOP_MODE.ALLOWFADEOUT);
            CurrentBGM.release();
            CurrentBGM.clearHandle();
        }
        
        if (Ambient.isValid())
        {
            Ambient.stop(STOP_MODE.ALLOWFADEOUT);
            Ambient.release();
            Ambient.clearHandle();
        }
        
        if (Reverb.isValid())
        {
            Reverb.stop(STOP_MODE.ALLOWFADEOUT);
            Reverb.release();
            Reverb.clearHandle();
        }

        if (DieSnapShot.isValid())
        {
            DieSnapShot.stop(STOP_MODE.ALLOWFADEOUT);
            DieSnapShot.release();
            DieSnapShot.clearHandle();
        }
    }
}
