/*
 * Death screen shown around a scene reload. The intro waits playTerm in real time, shows the
 * stored player death count in opaque red, and sets the background fade to its minimum. The outro
 * waits out whatever remains of waitingTime after loading, then drives the background fade along
 * routineCurve while the count text fades out.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeathUI : MonoBehaviour
{
    [Header("사망 후 인트로 시작 전 대기 시간")]
    [SerializeField] private float playTerm = 0.2f;
    [Header("씬 로딩 후 대기 시간")]
    [SerializeField] private float waitingTime = 2.5f;
    [Header("페이드 아웃 루틴 시간")]
    [SerializeField] private float routineTime = 1.5f;
    
    [SerializeField] private Image backgroundImage;
    [SerializeField] private TMP_Text deathCount;
    [SerializeField] private AnimationCurve routineCurve;
    
    private Material backgroundMaterial;
    private const float min = -0.1f;
    private static readonly int FadeAmount = Shader.PropertyToID("_FadeAmount");

    private void Awake()
    {
        // Fade changes go to this copy rather than to the shared material, and later code reaches
        // it through backgroundImage.material.
        backgroundMaterial = Instantiate(backgroundImage.material);
        backgroundImage.material = backgroundMaterial;
    }

    public IEnumerator PlayerDeadRoutineIntro()
    {
        yield return new WaitForSecondsRealtime(playTerm);
        deathCount.text = Singleton<GameManager>.Instance.DataManager.OutGameData.PlayerDeadCount.ToString();
        SetTextAlpha(1);
        backgroundImage.material.SetFloat(FadeAmount, min);
    }

    public IEnumerator PlayerDeadRoutineOutro(float loadingDuration)
    {
        // The wait is skipped once loading has taken waitingTime or longer; otherwise it is what
        // is left of waitingTime.
        if (waitingTime - loadingDuration > 0)
        {
            yield return new WaitForSeconds(waitingTime - loadingDuration);
        }
        
        var timer = routineTime;

        while (timer > 0)
        {
            // Progress runs from 0 to 1 as timer counts down. With routineTime 1.5 and timer 0.75,
            // the curve is sampled at 0.5 and the text alpha is 0.5.
            var value = routineCurve.Evaluate(1 - (timer / routineTime));
            backgroundImage.material.SetFloat(FadeAmount, value);
            SetTextAlpha(timer / routineTime);
            timer -= Time.deltaTime;
            yield return null;
        }
        
        SetTextAlpha(0);
        backgroundImage.material.SetFloat(FadeAmount, 1f);
    }

    private void SetTextAlpha(float alpha)
    {
        deathCount.color = new Color(1.0f , 0, 0, alpha);
    }
}
