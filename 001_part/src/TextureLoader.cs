/*
 * Loads a texture by path and shows it on a UITexture, adding one here if none was set, and can
 * size the texture to its original dimensions.
 */
using UnityEngine;

/// <summary>
/// 自前の UITexture ローダ
/// </summary>
public class TextureLoader : LoaderBase<Texture2D>
{
    #region Fields
    public UITexture texture;
    public bool makePixelPerfect = true;
    #endregion

    #region Overrides
    protected override IAsset<Texture2D> BeginLoad(string path)
    {
        return Singleton<ResourceManager>.Instance.LoadTexture(path);
    }

    protected override void EndLoad(Texture2D content)
    {
        if (texture == null)
        {
            texture = NGUITools.AddMissingComponent<UITexture>(this.gameObject);
        }

        texture.mainTexture = content;

        if (makePixelPerfect)
        {
            // The size is looked up by the base class's path. A zero vector means no stored size,
            // so MakePixelPerfect sizes the texture from its own dimensions instead.
            Vector2 size = Singleton<PatchManager>.Instance.GetOriginTextureSize(path);

            if (size != Vector2.zero)
            {
                texture.width = (int)size.x;
                texture.height = (int)size.y;
            }
            else
            {
                texture.MakePixelPerfect();
            }
        }
    }
    #endregion
}
