/*
 * Renders one in-app product row and sends its click to the page that built the row.
 */
using UnityEngine;

public class IAPItemRenderer : ItemRenderer<IAPItemData>
{
    public UILabel NameLabel;
    public UILabel BonusLabel;
    public UILabel PriceLabel;

    public UISprite bannerSprite;

    public SystemTextLabel bannerLabel;

    private IAPShopPage shopPage;

    protected override void ApplyChange(IAPItemData data)
    {
        NameLabel.text = data.Name;
        PriceLabel.text = data.Price;
        // The banner and bonus text appear only for a bonus above zero. Otherwise the label is
        // cleared so no earlier bonus text remains.
        NGUITools.SetActive(bannerSprite.gameObject, (data.Bonus > 0));
        if (data.Bonus > 0)
        {
            BonusLabel.text = ConstData.GetSystemText(SystemTextID.IAP_SHOP_EXTRA) + data.Bonus.ToString();
        }
        else
        {
            BonusLabel.text = string.Empty;
        }
        shopPage = data.Page;
    }

    /// <summary>
    /// Needs ApplyChange to have run first, since it sets shopPage.
    /// </summary>
    void OnClick()
    {
        shopPage.PurchaseItem(data.ProductId);
    }
}
