/*
 * Marker for the permanent windows that GameManager.CreateSingletonWindow loads and creates once
 * at start-up. A SingletonWindow subclass without it is never created, so its instance stays null.
 */

/// <summary>
/// 单例窗口标记
/// </summary>
public interface ISingletonWindow
{
}
