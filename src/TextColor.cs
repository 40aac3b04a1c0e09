/*
 * Sets the Text's color at Start from TextColorHelper, using type, even in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextColor : MonoBehaviour {
    public int type;
    void Start () {
        transform.GetComponent<Text>().color = TextColorHelper.GetColorByIndex(type);
    }
}
