/*
 * Designer-editable asset mapping each shop product to its product information, created from the
 * UI/ShopStandProfile menu.
 */
using VelvaBex.SerializableDictionary;
using UnityEngine;

[CreateAssetMenu(fileName = "ShopStandProfile", menuName = "UI/ShopStandProfile")]
public class ShopStandProfile : ScriptableObject
{
    public SerializableDictionary<ProductInfo.Product, ProductInfo> productInfo;
}
