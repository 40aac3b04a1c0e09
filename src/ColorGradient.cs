/*
 * Swings an Image's colour back and forth between From and To every frame, moving the blend factor
 * by Speed per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorGradient : MonoBehaviour
{
    public Color From = Color.white;
    public Color To = Color.gray;
    public float Speed = 10f;
    private Image _image;

    float timer = 0;

    private bool _forward = false;

    void Awake()
    {
        _image = GetComponent<Image>();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (timer <= 0)
        {
            _forward = true;
        }
        if (timer >= 1)
        {
            _forward = false;
        }

        if (_forward)
        {
            timer += Time.deltaTime * Speed;
        }
        else
        {
            timer -= Time.deltaTime * Speed;
        }

        // The timer can overshoot past 1 or below 0 for one frame, but Color.Lerp clamps it.
        _image.color = Color.Lerp(From, To, timer);
    }
}
