/*
 * Keeps this component's object alive across scene loads, set up in Awake.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
