/*
 * Fills one resource cell with an item sprite, optional counter text and an optional rarity badge.
 * The three Init overloads set different parts of the cell. Only the image-only form hides the
 * background and counter, and each overload finishes through InitRarity.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DG.Tweening;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResourceUIElement : MonoBehaviour
{
    [SerializeField] private Image _rarityImage;
    [SerializeField] private Image _itemImage;
    [SerializeField] private Image _backGround;
    [SerializeField] private TextMeshProUGUI _counterText;

    public void Init(Sprite image, Sprite raritySprite = null)
    {
        _itemImage.sprite  = image;
        _backGround.enabled    = false;
        _counterText.enabled   = false;
        InitRarity(raritySprite);
    }

    public void Init(Sprite image, string text, Sprite raritySprite = null)
    {
        _itemImage.sprite = image;
        _counterText.text = text;
        InitRarity(raritySprite);
    }

    /// <summary>
    /// Leaves the item image as it was and updates only the text and rarity.
    /// </summary>
    public void Init(string text, Sprite raritySprite = null)
    {
        _counterText.text = text;
        InitRarity(raritySprite);
    }

    private void InitRarity(Sprite raritySprite = null)
    {
        // Cells with no rarity image assigned skip rarity entirely; a null sprite hides the badge.
        if (!_rarityImage) return;
        if (raritySprite)
        {
            _rarityImage.enabled = true;
            _rarityImage.sprite  = raritySprite;
        }
        else
        {
            _rarityImage.enabled = false;
        }
    }
}
