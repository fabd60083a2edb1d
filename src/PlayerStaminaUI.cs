/*
 * Shows the player's stamina on SliderUI gauges and animates them from PlayerRunTimeData events.
 * Init and PlayerRespawn show or hide the gauge according to CanThrowShuriken. StaminaCharged sets
 * each fill, and the kill and attack charge events flash a shader glow. LessStamina shakes the
 * panel, and an HpChanged event that leaves the player's health at or below zero fades it out.
 * Separately, Update blinks the fills and the frame while stamina is below the enemy profile's
 * StaminaCost. Start gives each slider fill its own material copy, which the glow tween writes to.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PlayerStaminaUI : MonoPresenter
{
    [Header("게이지 적을 때 깜빡이는 간격")]
    [SerializeField] private float blinkDuration = 0.1f;


    [Space(10)]
    [Header("스태미나 회복될 때 빛나는 정도")]
    [SerializeField] private float deadGlowAmount = 1.0f;
    [SerializeField] private float attackGlowAmount = 0.7f;


    [SerializeField]
    [Tooltip("흔들림 결과를 정수값으로 반올림 할건지")]
    private bool shakeSnapping = false;

    [Space(10)]
    [Header("스태미나 게이지 쉐이크")]
    [Tooltip("흔들리는 시간")]
    [SerializeField] private float shakeDuration = 0.3f;
    [Tooltip("최대 흔들림 거리 (픽셀단위)")]
    [SerializeField] private Vector2 shakeStrength = Vector2.one * 10f;
    [Tooltip("duration 동안 진동 횟수")]
    [SerializeField] private int shakeVibrato = 20;
    [Tooltip("강도, 방향에 섞이는 랜덤")]
    [Range(0, 180)]
    [SerializeField] private float shakeRandomness = 90f;
    [Tooltip("흔들림 세기 줄어들게")]
    [SerializeField] private bool shakeFadeOut = true;

    [Header("게이지 fade in/out 시간")]
    [SerializeField] private float fadeDuration = 1f;

    private List<Material> sliderMaterials = new List<Material>();
    private readonly Vector2 InitPos = new Vector2(0, 45f);

    [SerializeField] private SliderUI[] sliderUI;
    [SerializeField] private Image frame;
    [SerializeField] private CommonEnemyProfile enemyProfile;
    [SerializeField] private CanvasGroup canvasGroup;
    PlayerRunTimeData runTimeData;

    void Start()
    {
        runTimeData = Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData;

        AddModel(Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData);

        foreach (var item in sliderUI)
        {
            // Copying the material means setting _HitEffectBlend changes only this fill, not the
            // shared material asset or other images that use it.
            Material sliderMaterial = new Material(item.sliderElement.fillImage.material);
            item.sliderElement.fillImage.material = sliderMaterial;
            sliderMaterials.Add(sliderMaterial);
        }
    }

    /// <summary>
    /// isBlink latches the state, so the looping tweens start and stop once per crossing of the
    /// threshold instead of every frame.
    /// </summary>
    bool isBlink = false;
    private void Update()
    {
        if (runTimeData.Stamina < enemyProfile.StaminaCost)
        {
            if (isBlink == false)
            {
                isBlink = true;

                foreach (var item in sliderUI)
                {
                    var image = item.sliderElement.fillImage;
                    // An endless yoyo fade toward alpha 0, each leg blinkDuration long; the image
                    // itself is the tween id, so DOTween.Kill(image) can stop it.
                    image.DOFade(0, blinkDuration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId(image);
                }

                frame.DOFade(0, blinkDuration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId(frame);
            }
        }
        else
        {
            if (isBlink == true)
            {
                isBlink = false;

                foreach (var item in sliderUI)
                {
                    var image = item.sliderElement.fillImage;
                    DOTween.Kill(image);

                    // Killing the tween leaves alpha wherever it stopped, so full opacity is
                    // restored here while the fill's RGB is kept.
                    image.color = new Color(image.color.r, image.color.g, image.color.b, 1f);
                }

                DOTween.Kill(frame);

                // The frame is reset to plain white, not to any earlier tint.
                frame.color = Color.white;
            }
        }



    }


    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        base.OnModelEvented(model, modelEventType); //model은 변경된 데이터 보유 클래스

        if (model is PlayerRunTimeData playerRunTimeData)
        {
            switch (modelEventType)
            {
                case ModelEventType.Init:
                    foreach (var item in sliderUI)
                    {
                        item.Initialize(playerRunTimeData.MaxStamina, playerRunTimeData.Stamina);
                    }
                    
                    ShowStaminaGauge();

                    break;
                case ModelEventType.StaminaCharged:
                    foreach (var item in sliderUI)
                    {
                        item.SetFill(playerRunTimeData.Stamina);
                    }

                    break;
                case ModelEventType.KillStaminaCharge:
                case ModelEventType.AttackStaminaCharge:
                    // Both charge events start the glow at deadGlowAmount.
                    HitEffectSlider(deadGlowAmount);
                    //이펙트 주기
                    break;
                case ModelEventType.LessStamina:
                    ShakeStaminaGauge();
                    break;
                case ModelEventType.HpChanged:
                    // Health is read from the player entity, not from the event's model.
                    if (Singleton<GameManager>.Instance.PlayerStateMachine.Entity.Health <= 0f)
                    {
                        // DOKill stops a running fade-in so the two fades don't compete.
                        canvasGroup.DOKill();
                        canvasGroup.DOFade(0, fadeDuration);
                    }
                    break;

                case ModelEventType.PlayerRespawn:
                    ShowStaminaGauge();
                    break;



            }
        }
    }

    private void ShowStaminaGauge()
    {

        var active = Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData.CanThrowShuriken;

        // When CanThrowShuriken is false, the panel is switched off and no fade runs.
        gameObject.SetActive(active);

        if (active)
        {
            canvasGroup.DOKill();
            canvasGroup.DOFade(1, fadeDuration);
        }

    }
    private void ShakeStaminaGauge()
    {
        RectTransform rect = transform as RectTransform;
        // Any running shake is killed before a new one starts, and each finished shake snaps the
        // panel to the fixed InitPos of (0, 45).
        rect.DOKill();
        rect.DOShakeAnchorPos(shakeDuration, shakeStrength, shakeVibrato, shakeRandomness, shakeSnapping, shakeFadeOut).OnComplete(() =>
        {
            rect.anchoredPosition = InitPos;
        });
    }

    private void HitEffectSlider(float _value)
    {
        foreach (var sliderMaterial in sliderMaterials)
        {
            // Each material's blend falls from _value to 0 over 0.3 s; with deadGlowAmount 1.0,
            // the glow starts at full strength and fades out.
            DOVirtual.Float(_value, 0f, .3f, (value) =>
            {
                sliderMaterial.SetFloat("_HitEffectBlend", value);
            });
        }
    }
}
