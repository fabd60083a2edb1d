/*
 * Splits a sprite along a slanted vertical line at a given ratio of its width. CutSpriteDiagonally
 * builds two textures from the sprite's pixels and keeps the left part on this renderer. After a
 * short delay it spawns a child from cutOutPrefab that holds the right part. For ratios strictly
 * between 0 and 1, it also places a pooled effect on the cut line and flips the slant for the next
 * cut. Reset destroys the spawned piece and restores the sprite saved on the first cut.
 */
using UnityEngine;
using UnityEngine.Pool;
using DG.Tweening;
using UnityEngine.Rendering;

public class SpriteCutter : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public GameObject cutOutPrefab;
    public float slopeAmount;
    public float effectSlopeAmount;
    private bool isRightUp = false;
    private float startX;
    private float previousRatio = 0;

    // 원본 스프라이트 참조
    private Sprite originalSprite;
    private GameObject currentCutOut;

    public void Reset()
    {
        if (currentCutOut != null)
        {
            Destroy(currentCutOut);
            currentCutOut = null;
        }

        // 원본 스프라이트 복원
        if (originalSprite != null)
        {
            spriteRenderer.sprite = originalSprite;
            spriteRenderer.color = Color.white; // 색상도 원본으로 복원
            originalSprite = null;
        }

        // 기울기 방향 초기화
        isRightUp = false;
    }

    public void CutSpriteDiagonally(float _xRatio)
    {
        if (Mathf.Approximately(previousRatio, _xRatio)) return;
        // 원본 스프라이트 저장 (첫 번째 실행 시)
        if (originalSprite == null)
        {
            // Only Reset restores the saved original. Later cuts read the already cut sprite's
            // texture, so pixels removed earlier stay removed.
            originalSprite = spriteRenderer.sprite;
        }

        Texture2D originalTexture = spriteRenderer.sprite.texture;
        int width = originalTexture.width;
        int height = originalTexture.height;
        Texture2D cutTexture = new Texture2D(width, height);
        Texture2D remainingTexture = new Texture2D(width, height, TextureFormat.ARGB32, false); // 투명도 지원 텍스처

        if (_xRatio == 0)
        {
            spriteRenderer.color = Color.clear;
        }
        startX = _xRatio * width;

        Color[] pixels = originalTexture.GetPixels();

        Color[] cutPixels = new Color[width * height];
        Color[] remainingPixels = new Color[width * height];

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int index = y * width + x;
                Color pixel = pixels[index];

                // The line starts at startX and leans one pixel in x per slopeAmount rows.
                // Example: width 100, ratio 0.5, height 20, slopeAmount 10 gives startX 50. When
                // not right-up, the line is at x 52 on row 0 and near x 50 on the top row;
                // right-up reverses the lean.
                float cutLine = isRightUp
                    ? startX + (y / slopeAmount)
                    : startX + ((height - y) / slopeAmount);

                if (x < cutLine)
                {
                    cutPixels[index] = pixel;
                    remainingPixels[index] = new Color(0, 0, 0, 0);
                }
                else
                {
                    remainingPixels[index] = pixel;
                    cutPixels[index] = new Color(0, 0, 0, 0);
                }
            }
        }

        cutTexture.SetPixels(cutPixels);
        remainingTexture.SetPixels(remainingPixels);

        cutTexture.Apply();
        remainingTexture.Apply();

        var remainingSprite = Sprite.Create(remainingTexture, new Rect(0, 0, width, height), new Vector2(_xRatio, 0.5f), spriteRenderer.sprite.pixelsPerUnit);
        var cutSprite = Sprite.Create(cutTexture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), spriteRenderer.sprite.pixelsPerUnit);

        cutTexture.filterMode = FilterMode.Point;
        remainingTexture.filterMode = FilterMode.Point;

        spriteRenderer.sprite = cutSprite;

        // The right piece appears 0.07 s after the left one is shown. It is a child moved so that
        // its bounds center matches this renderer's, lining up the two full-size sprites.
        DOTween.Sequence().AppendInterval(0.07f).AppendCallback(() =>
        {
            GameObject cutOut = Instantiate(cutOutPrefab, transform.position, transform.rotation);
            currentCutOut = cutOut;
            cutOut.transform.parent = transform;
            var _cutoutSprite = cutOut.GetComponent<SpriteRenderer>();
            _cutoutSprite.sprite = remainingSprite;
            var currentBounds = spriteRenderer.bounds;
            var targetBounds = _cutoutSprite.GetComponent<SpriteRenderer>().bounds;
            var deviationOffset = targetBounds.center - currentBounds.center;
            cutOut.transform.position -= deviationOffset;
        }
        );
        if (_xRatio <= 0 || _xRatio >= 1) return;
        float originSlopeAmount = slopeAmount / effectSlopeAmount;
        // The arctangent of slopeAmount divided by effectSlopeAmount gives the effect's tilt in
        // degrees, signed by the current slant direction.
        float effectRotation = Mathf.Atan(isRightUp == true ? originSlopeAmount : -originSlopeAmount) * Mathf.Rad2Deg;
        float halfHeight = (originalSprite.rect.height / 2f); // 절반 높이
        // The effect sits on the cut line at mid-height, where the line's x is startX + halfHeight
        // / slopeAmount. That x is converted from pixels relative to the pivot into world units.
        float xOffset = (startX + halfHeight / slopeAmount - originalSprite.pivot.x) / originalSprite.pixelsPerUnit;
        float yOffset = (halfHeight - originalSprite.pivot.y ) / originalSprite.pixelsPerUnit;
        Vector3 effectPosition = transform.position + new Vector3(xOffset, yOffset, 0);
        GameObject effect = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.Pop("Eff_HpBarHit").gameObject;
        effect.transform.parent = this.transform;
        effect.transform.position = effectPosition;
        effect.transform.rotation = Quaternion.Euler(0, 0, -effectRotation);


        isRightUp = !isRightUp;
        previousRatio = _xRatio;
    }
}
