/*
 * Logs a message from Awake, OnEnable and Start, so the console shows the order in which Unity
 * calls them.
 */
using UnityEngine;

public class TestForAwake: MonoBehaviour
{
    private void Awake()
    {
        Debug.Log("Awake!!!!");
    }
    // Use this for initialization
    private void Start()
    {
        Debug.Log("Start!!!!");
    }
    private void OnEnable()
    {
        Debug.Log("OnEnable!!!!");
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
