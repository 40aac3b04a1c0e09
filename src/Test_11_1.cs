using UnityEngine;

/// <summary>
/// Empty behaviour with the default Start and Update stubs.
/// </summary>
public class Test_11_1 : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}
}
