/*
 * Loads an atlas by path and, when it arrives, puts it and spriteName on the sprite, adding a
 * UISprite here if none was set; null content clears the atlas.
 */
using UnityEngine;

/// <summary>
/// 自前の UISprite ローダ
/// </summary>
public class SpriteLoader : LoaderBase<UIAtlas>
{
    #region Fields
    public UISprite sprite;
    public string spriteName;
    #endregion

    #region Overrides
    protected override IAsset<UIAtlas> BeginLoad(string path)
    {
        return Singleton<ResourceManager>.Instance.LoadAtlas(path);
    }

    protected override void EndLoad(UIAtlas content)
    {
        if (sprite == null)
        {
            sprite = NGUITools.AddMissingComponent<UISprite>(this.gameObject);
        }

        sprite.atlas = content;
        sprite.spriteName = spriteName;
    }
    #endregion
}
