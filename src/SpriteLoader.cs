/*
 * Puts a sprite, found by name through ResourceManager, onto a UI Image or a SpriteRenderer, and
 * logs errors instead of throwing. The GameObject overload looks for an Image component first and
 * then a SpriteRenderer, and passes the call to the matching overload. The class is a
 * SingletonBehaviour marked to be created automatically once resources are set up.
 */
using UnityEngine;
using UnityEngine.UI;

[AutoCreateAfterResourcesInit]
public class SpriteLoader : SingletonBehaviour<SpriteLoader>
{
    protected override void Awake()
    {
        base.Awake();
    }

    #region Public

    public  void LoadSprite(Image img, string spriteName,bool setNativeSize = false)
    {
        if (img==null)
        {
            LogUtil.LogError("LoadSprite失败,Image不能为null,spriteName = "+spriteName);
            return;
        }
        var sp = ResourceManager.instance.LoadAsset<Sprite>(spriteName,img);
        if (sp == null)
        {
            LogUtil.LogError("LoadSprite失败,spriteName:"+spriteName+"无对应Sprite");
        }
        // The sprite is assigned even when loading failed, so a name that is not found clears the
        // image's current sprite rather than keeping it.
        img.sprite = sp;
        if (setNativeSize)
        {
            // This runs after the sprite is set, so the native size comes from the sprite that was
            // just loaded.
            img.SetNativeSize();
            
        }
    }

    public void LoadSprite(GameObject obj, string spriteName, bool setNativeSize = false)
    {
        if (obj == null)
        {
            LogUtil.LogError("LoadSprite失败,img不能为null,spriteName = " + spriteName);
            return;
        }

        var img = obj.GetComponent<Image>();
        if (img!= null)
        {
            // An Image takes priority. If the object has both components, only the Image is
            // updated.
            LoadSprite(img,spriteName,setNativeSize);
            return;
        }
        
        var spriteR = obj.GetComponent<SpriteRenderer>();
        if (spriteR!= null)
        {
            // setNativeSize is not passed on here, because the SpriteRenderer overload has no such
            // option.
            LoadSprite(spriteR,spriteName);
            return;
        }
        LogUtil.LogError("LoadSprite失败,"+obj.name+"既不是Image，也不是SpriteRenderer!");
    }

    public void LoadSprite(SpriteRenderer sr, string spriteName)
    {
        if (sr == null)
        {
            LogUtil.LogError("LoadSprite失败,SpriteRenderer不能为null,spriteName = " + spriteName);
            return;
        }
        var sp = ResourceManager.instance.LoadAsset<Sprite>(spriteName,sr);
        if (sp == null)
        {
            LogUtil.LogError("LoadSprite失败,spriteName:"+spriteName+" 无对应Sprite");
        }
        sr.sprite = sp;
    }
    #endregion
}
