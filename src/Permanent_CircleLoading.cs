/*
 * Shows a spinning loading circle as a singleton window. Awake finds the image and marks the
 * window type as Internet, and Update turns the circle a fixed step each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Permanent_CircleLoading : SingletonWindow<Permanent_CircleLoading>, ISingletonWindow
{
    /// <summary>
    /// Degrees per frame, not per second, because Update applies no Time.deltaTime. At 60 fps that
    /// is about 180 degrees a second.
    /// </summary>
    private const float ROTATE_SPEED = 3f;
    
    #region UI控件
    public Image Img_Circle;
    #endregion
    
    void OnLoadedUIObj()
    {
        WindowType = EWindowType.Internet;
    }

    void Update()
    {
        Img_Circle.transform.Rotate(Vector3.forward, ROTATE_SPEED);
    }
    
    void OnRelease()
    {
        
    }

    #region AutoSupport

    protected override void Awake()
    {
        base.Awake();
    
        Img_Circle = transform.Find("Img_Circle").GetComponent<Image>();
        OnLoadedUIObj();
    }
    
    private void OnDestroy()
    {
        OnRelease();
        
        Img_Circle = null;
    }

    #endregion
}
