/*
 * Animates the attached Text through three DOTween text tweens of two seconds each, chained
 * through onComplete callbacks so that each starts only after the previous one ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TestDotween : MonoBehaviour {
    private void Awake()
    {
        // Init runs in Awake, so DOTween is set up before Start creates the first tween.
        DOTween.Init();
    }
    private void Start()
    {
        Debug.Log("Start");
        var text = GetComponent<Text>();

        text.DOText("萨达十多年来你打开阿克苏见到你啊上帝啊上帝", 2).SetEase(Ease.Linear).onComplete = () =>
          {
              // SetRelative makes this tween append its string after the text already shown.
              text.DOText(" - This text will be added to the existing one", 2)
                   .SetRelative().onComplete = () =>
                  {
                      text.DOText("This text will appear from scrambled chars", 2)
                           .SetEase(Ease.Linear);
                  };
          };
 
    }
    // Update is called once per frame
    private void Update()
    {
    }
}
