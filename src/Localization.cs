/*
 * On Awake, takes the Text on this GameObject and registers it with LanguageLoader under
 * LocalizationKey. This fills the label now and lets it refresh when the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Localization : MonoBehaviour
{
    public string LocalizationKey;
    private Text _text;

    private void Awake()
    {
        InitCheck();
        LoadLanguage();
    }

    private void InitCheck()
    {
        if (_text == null)
        {
            _text = this.GetComponent<Text>();
            return;
        }
    }

    private void LoadLanguage()
    {
        if (string.IsNullOrEmpty(LocalizationKey))
            return;


        if (_text != null)
            LanguageLoader.LoadLanguage(LocalizationKey, _text);
    }
}
