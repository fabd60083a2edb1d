/*
 * Fades a tilemap out while the player is inside its trigger and back in when the player leaves.
 * It tweens the tilemap color's alpha with DOTween over blendTime seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Tilemaps;

public class HiddenWallTileMap : MonoBehaviour
{
    [SerializeField] private float blendTime = 0.5f;
    
    private Tilemap tilemap;
    private Collider tilemapCollider;
    private Color dstColor;
    
    private Transform player;
    
    private void Awake()
    {
        tilemap = GetComponent<Tilemap>();
        tilemapCollider = GetComponent<Collider>();
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Colliders tagged JustDoge are ignored, even when they are on the player layer.
        if (other.tag != "JustDoge")
        {
           if(other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
            {
                // ToAlpha starts from the current alpha, so a fade interrupted by an exit
                // continues from where it was.
                DOTween.ToAlpha(() => tilemap.color, x => tilemap.color = x, 0f, blendTime)
                .SetTarget(tilemap);
            }
        }
    }
    
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag != "JustDoge")
        {
            if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
            {
                DOTween.ToAlpha(() => tilemap.color, x => tilemap.color = x, 1f, blendTime)
                .SetTarget(tilemap);
            }
        }
    }
}
