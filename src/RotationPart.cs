/*
 * Switches a character part between a rotating holder and an optional non-rotating one. On each
 * angle change it rotates every SpriteRenderer listed for the rotating side and picks sprites by
 * angle thresholds. SetRotation and SetFlip both store RotationAngle and DeltaRotationAngle, then
 * walk the two renderer dictionaries. Sprites in the non-rotating list are updated only while
 * RotationHolder is active in the hierarchy. ActivateRotationHolder resets the angle before it
 * switches holders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// キャラクターのパーツに適用する回転・スプライト切替システム。
/// 回転ホルダー（RotationHolder）と非回転ホルダー（NonRotationHolder）を切り替え、
/// 回転角度に応じて各 SpriteRenderer の角度・スプライト・ソート順を更新する。
/// </summary>
[Serializable]
public class RotationPart
{
    /// <summary>スプライトリストとその回転スケール（現在の回転角度に対するスケール乗数）。</summary>
    [Serializable]
    public class RotationPartInfo
    {
        public List<RotationSpriteInfo> Infos = new();
        /// <summary>
        /// Multiplies DeltaRotationAngle to give this renderer's z rotation in SetRotation; SetFlip
        /// does not use it.
        /// </summary>
        public float RotationScale;
    }

    /// <summary>SpriteRenderer をキーとする辞書。</summary>
    [Serializable]
    public class RotationPartInfos : VelvaBex.SerializableDictionary.SerializableDictionary<SpriteRenderer, RotationPartInfo> { }

    /// <summary>スプライト情報。Angle が回転角度より小さい場合に選択される。</summary>
    [Serializable]
    public struct RotationSpriteInfo
    {
        /// <summary>
        /// Compared with a strict less-than, so an entry whose Angle equals the current angle is
        /// not chosen.
        /// </summary>
        public float Angle;
        public Sprite Sprite;
        /// <summary>0 以外の場合、SpriteRenderer のソート順を上書きする。</summary>
        public int OrderInLayer;
    }

    public GameObject NonRotationHolder;
    public GameObject RotationHolder;
    /// <summary>
    /// Scales the incoming angle in SetRotation and the selection threshold in SetFlip.
    /// </summary>
    [SerializeField] private float rotationScale = 1f;
    [SerializeField] private float rotationOffset;
    [SerializeField] private RotationPartInfos RotationSpriteInfos = new();
    [SerializeField] private RotationPartInfos NonRotationHolderInfos = new();
    /// <summary>
    /// When false, NonRotationHolder is never toggled and may be left unset.
    /// </summary>
    [SerializeField] private bool hasNonRotationHolder = true;

    /// <summary>最後に設定された回転角度。</summary>
    public float RotationAngle { get; private set; }
    /// <summary>RotationOffset・スケール・反転を適用した実際の回転角度。</summary>
    public float DeltaRotationAngle { get; private set; }
    public float RotationOffset => rotationOffset;

    /// <summary>回転ホルダーのアクティブ状態を切り替え、もう一方を非アクティブにする。</summary>
    public void ActivateRotationHolder(bool active)
    {
        // SetRotation(0) runs while RotationHolder is still active, so the non-rotating sprites
        // are refreshed for angle 0 before that holder is switched off.
        if (!active) SetRotation(0);
        if (hasNonRotationHolder) NonRotationHolder.gameObject.SetActive(!active);
        RotationHolder.SetActive(active);
    }
    /// <summary>回転角度を反転し RotationSpriteInfos / NonRotationHolderInfos を更新する。</summary>
    public void SetFlip(bool flip, bool isDelta)
    {
        // Example with an offset of 10: flipped gives 170 and unflipped gives 10. With isDelta,
        // the next line mirrors the value, so a flipped part ends at 180 - 170 = 10.
        var rot = flip ? 180f - rotationOffset : 0f + rotationOffset;
        RotationAngle = rot;
        var delta = isDelta ? 180f - rot : rot;
        DeltaRotationAngle = delta;

        if (RotationSpriteInfos.Count > 0)
        {
            foreach (var renderer in RotationSpriteInfos)
            {
                var rot_spriteRenderer = renderer.Key;
                rot_spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, delta);
                // Each matching info overwrites the sprite, so the last match in list order wins;
                // with ascending angles, that is the highest threshold below the current angle.
                foreach (var info in renderer.Value.Infos)
                {
                    if (info.Angle < delta * rotationScale)
                    {
                        rot_spriteRenderer.sprite = info.Sprite;
                    }
                }
            }
        }
        // With RotationHolder inactive, the non-rotating sprites keep whatever they last showed.
        if (!RotationHolder.activeInHierarchy) return;
        if (NonRotationHolderInfos.Count > 0)
        {
            foreach (var renderer in NonRotationHolderInfos)
            {
                var non_rot_spriteRenderer = renderer.Key;
                // The first info acts as the default sprite before any threshold is checked, so
                // every entry here needs at least one info.
                non_rot_spriteRenderer.sprite = renderer.Value.Infos[0].Sprite;
                foreach (var info in renderer.Value.Infos)
                {
                    if (info.Angle < delta * rotationScale)
                    {
                        non_rot_spriteRenderer.sprite = info.Sprite;
                    }
                }
            }
        }
    }

    /// <summary>回転角度を設定し RotationSpriteInfos / NonRotationHolderInfos を更新する。</summary>
    public void SetRotation(float angle, bool isDelta = false)
    {
        RotationAngle = angle;
        var scaledAngle = angle * rotationScale;
        // Example: with offset 0 and scale 1, angle 120 with isDelta gives 60, and angle 30 gives
        // 150, which the clamp lowers to 90. Without isDelta, offset 10 and angle 30 give 40, with
        // no clamp.
        var deltaAngle = isDelta ? 180f - rotationOffset - scaledAngle : rotationOffset + scaledAngle;
        if (isDelta)
            DeltaRotationAngle = Mathf.Clamp(deltaAngle, rotationOffset, 90f + rotationOffset);
        else
            DeltaRotationAngle = deltaAngle;

        if (RotationSpriteInfos.Count > 0)
        {
            foreach (var renderer in RotationSpriteInfos)
            {
                var rot_spriteRenderer = renderer.Key;
                // The renderer's own RotationScale affects only its z rotation; sprite thresholds
                // below compare against the unscaled DeltaRotationAngle.
                rot_spriteRenderer.transform.localEulerAngles = new Vector3(0, 0, DeltaRotationAngle * renderer.Value.RotationScale);

                foreach (var info in renderer.Value.Infos)
                {
                    if (info.Angle < DeltaRotationAngle)
                    {
                        rot_spriteRenderer.sprite = info.Sprite;
                        // An OrderInLayer of 0 leaves the current sorting order in place.
                        if (info.OrderInLayer != 0) rot_spriteRenderer.sortingOrder = info.OrderInLayer;
                    }
                }
            }
        }
        if (!RotationHolder.activeInHierarchy) return;
        if (NonRotationHolderInfos.Count > 0)
        {
            foreach (var renderer in NonRotationHolderInfos)
            {
                var non_rot_spriteRenderer = renderer.Key;
                // Same default-then-override pattern as SetFlip, so an empty Infos list cannot be
                // used here either.
                non_rot_spriteRenderer.sprite = renderer.Value.Infos.First().Sprite;
                foreach (var info in renderer.Value.Infos)
                {
                    if (info.Angle < DeltaRotationAngle)
                    {
                        non_rot_spriteRenderer.sprite = info.Sprite;
                        if (info.OrderInLayer != 0) non_rot_spriteRenderer.sortingOrder = info.OrderInLayer;
                    }
                }
            }
        }
    }
}
