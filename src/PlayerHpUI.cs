/*
 * Shows the player's story-mode health as a row of heart animators, driven by events from the two
 * models registered in Start. OutGameData Init or SettingChanged events hide the whole panel
 * outside story mode, switch on StoryModeHp hearts and set each heart's create or death clip.
 * PlayerRunTimeData HpChanged events replay those clips against the current PlayerHp. Events that
 * fail CheckModelType are dropped before either branch.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHpUI : MonoPresenter
{
    [SerializeField] private List<Animator> hearts = new List<Animator>();

    public override int ModelMask { get; } = 65602;

    private void Start()
    {
        AddModel(Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData);
        AddModel(Singleton<GameManager>.Instance.DataManager.OutGameData);
    }

    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        base.OnModelEvented(model, modelEventType); //model은 변경된 데이터 보유 클래스

        if (!CheckModelType(modelEventType)) return;

        if (model is OutGameData outGameData)
        {
            if (modelEventType == ModelEventType.Init || modelEventType == ModelEventType.SettingChanged)
            {
                SettingChanged(outGameData);
                RefreshUI(outGameData);
                // RefreshUI has already left exactly the first StoryModeHp hearts active, and
                // InitHearts only chooses each heart's clip without changing which hearts are
                // shown.
                InitHearts(outGameData);
            }
        }

        if (model is PlayerRunTimeData playerRunTimeData)
        {
            if (modelEventType == ModelEventType.HpChanged)
            {
                UpdateHearts(playerRunTimeData);
            }
        }
    }

    private void RefreshUI(OutGameData outGameData)
    {
        for (int i = 0; i < hearts.Count; i++)
        {
            hearts[i].gameObject.SetActive(false);
        }

        if (outGameData.IsStoryMode == false) return;

        // hearts is indexed up to StoryModeHp, so the list needs at least that many entries; for
        // example, StoryModeHp 3 activates hearts 0 to 2.
        for (int i = 0; i < outGameData.StoryModeHp; i++)
        {
            hearts[i].gameObject.SetActive(true);
            hearts[i].Play("Animation_Shuriken_Create");
        }
    }

    private void UpdateHearts(PlayerRunTimeData playerData)
    {
        // PlayerHp is read as the count of live hearts: with PlayerHp 2 and five hearts, hearts 0
        // and 1 play the create clip and hearts 2 to 4 play the death clip.
        int maxHp = playerData.PlayerHp;

        for (int i = 0; i < hearts.Count; i++)
        {
            if (i < maxHp)
            {
                hearts[i].Play("Animation_Shuriken_Create");
            }
            else
            {
                hearts[i].Play("Animation_Shuriken_Death");
            }
        }
    }

    private void InitHearts(OutGameData outGameData)
    {
        if (outGameData.IsStoryMode == false) return;

        for (int i = 0; i < hearts.Count; i++)
        {
            if (i < outGameData.StoryModeHp)
            {
                hearts[i].Play("Animation_Shuriken_Create");
            }
            else
            {
                hearts[i].Play("Animation_Shuriken_Death");
            }
        }
    }

    private void SettingChanged(OutGameData outGameData)
    {
        // Outside story mode the whole panel object is deactivated, not just its hearts.
        gameObject.SetActive(outGameData.IsStoryMode);
    }
}
