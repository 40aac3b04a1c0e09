/*
 * The game's own button. Every page declares and finds its buttons as MyButton, so a project-wide
 * change to button behaviour has one place to go; for now it is a plain UGUI Button.
 */
using UnityEngine.UI;

/// <summary>
/// 游戏按钮
/// </summary>
public class MyButton : Button
{
}
