/*
 * Creates a new GameObject, deactivates it, then adds a TestForAwake component to it.
 */
using UnityEngine;

public class TestAwake: MonoBehaviour
{
    private void Start()
    {
        var t = new GameObject();
        t.gameObject.SetActive(false);
        // Because the object is inactive, that component's Awake and OnEnable do not run until it
        // is activated.
        t.AddComponent<TestForAwake>();
        
    }
    // Update is called once per frame
    private void Update()
    {
    }
}
