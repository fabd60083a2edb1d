/*
 * Shows the PlayerRunTimeData Estus value in recordText. Whenever that value differs from the last
 * one seen, it slides the rect panel up, holds it, slides it back and punches the record image.
 * The panel's resting anchored position is (0, -115). Start sets it, each slide ends there, and it
 * is restored before a scene change. The running sequence is kept in changeSequence so that a new
 * change or a scene change can kill it first.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;


public class PlayerMoneyUI : MonoPresenter
{
    public Text moneyText;
    public RectTransform rect;
    public RectTransform img;

    [Header("레코드")]
    public Text recordText;
    public RectTransform recordImg;

    [Header("수 치")]
    [SerializeField] private float punchSize;
    [SerializeField] private float visibleTime;
    [SerializeField] private float punchTime;
    [SerializeField] private int punchVibrato;
    [SerializeField][Range(0, 1)] private float punchElasticity;

    private int previousMoney;
    private int previousRecord;

    Sequence changeSequence = null;

    public override int ModelMask { get; } = 260;

    void Start()
    {
        AddModel(Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData);
        rect.anchoredPosition = new Vector2(0, -115f);

        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.AddListener(OnSceneChange);
    }

    void OnDestroy()
    {
        // The GameManager or its scene manager may already be gone when this object is destroyed,
        // so the listener is removed only while both still exist.
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.SceneTranslationManager != null)
        {
            Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.RemoveListener(OnSceneChange);
        }
    }

    void OnSceneChange(SceneRoot sceneRoot)
    {
        changeSequence?.Kill();
        changeSequence = null;

        rect.anchoredPosition = new Vector2(0, -115f);
    }

    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        base.OnModelEvented(model, modelEventType);//model은 변경된 데이터 보유 클래스

        if (model is PlayerRunTimeData playerRunTimeData)
        {
            if (!CheckModelType(modelEventType)) return;

            OnRunTimeDataChanged(playerRunTimeData);
        }
    }

    void OnRunTimeDataChanged(PlayerRunTimeData playerRunTimeData)
    {
        // previousRecord starts at 0, so the first event with a non-zero Estus already counts as a
        // change.
        bool attacked = previousRecord != playerRunTimeData.Estus;

        recordText.text = playerRunTimeData.Estus.ToString();

        previousRecord = playerRunTimeData.Estus;

        //기본 사항
        if (!gameObject.activeInHierarchy) return;

        // The text and the stored value are updated even while the object is inactive; only the
        // animation is skipped then.
        if (attacked)
        {
            changeSequence?.Kill();

            PlayChangedAnimation();

            recordImg.DOPunchScale(new Vector3(punchSize, punchSize, 1), punchTime, punchVibrato, punchElasticity);
        }
    }

    void PlayChangedAnimation()
    {
        // A killed sequence leaves rect where it stopped, and the new sequence starts its 0.5 s
        // rise to zero from that point.
        changeSequence = DOTween.Sequence();
        changeSequence.Append(rect.DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.OutQuad)).AppendInterval(visibleTime).Append(rect.DOAnchorPos(new Vector2(0, -115f), 0.5f).SetEase(Ease.InQuad)).OnComplete(() => { changeSequence = null; }).SetUpdate(false);
    }
}
