/*
 * Cycles a Text component through WordsArray, showing the next entry every 1/Speed seconds and
 * wrapping after the last; Speed 2 changes text twice a second.
 */
using UnityEngine;
using UnityEngine.UI;
public class WordAnimation : MonoBehaviour
{

    public string[] WordsArray;
    public int Speed = 2;

    Text _text;
    int _index;
    float _timer;

    void Awake()
    {
        _text = GetComponent<Text>();
    }

    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= 1f / Speed)
        {
            _timer = 0;
            if (_index >= WordsArray.Length)
            {
                _index = 0;
            }
            _text.text = WordsArray[_index];
            _index++;
        }
    }

}
