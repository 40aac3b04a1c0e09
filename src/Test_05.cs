/*
 * Compares what Resources.Load and Resources.LoadAll return for the same base name, written with
 * and without file extensions, logging each result.
 */
using UnityEngine;

public class Test_05 : MonoBehaviour {
    private void Start()
    {
        var obj = Resources.Load("test_1.png");
        Debug.Log(string.Format("obj = {0}", obj));
        var txt = Resources.Load("test_1.txt");
        Debug.Log(string.Format("obj = {0}", txt));
        var f1 = Resources.Load("test_1");
        Debug.Log(string.Format("obj = {0}", f1));
        // Load returns a single object, while LoadAll returns every asset at that path, such as a
        // texture together with its sprites.
        var f2 = Resources.LoadAll("test_1");
        foreach (var item in f2)
        {
            Debug.Log(string.Format("obj = {0}", item));
        }
    }

    private void Update()
    {
    }
}
