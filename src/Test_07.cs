/*
 * Moves Target along a curve defined by the Trans control points over about ten seconds,
 * recomputing its position each frame from a parameter running from 0 to 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Test_07 : MonoBehaviour {
    public Transform Target;
    public Transform[] Trans;
	// Use this for initialization
	void Start () {
		StartCoroutine(DoBezier());
	}
    private IEnumerator DoBezier()
    {
        var timer = 0f;
        // The control points are copied into a list once, before the loop starts.
        var trans = Trans.ToList();
        while (timer < 1)
        {
            yield return null;
            // At 60 frames per second the step is about 0.00167, so reaching 1 takes roughly 600
            // frames; the clamp makes the last frame land exactly on t = 1.
            timer += Time.deltaTime / 10;
            if (timer > 1)
            {
                timer = 1;
            }
            Target.transform.position = BezierHelper.GetBezierPoint(timer, trans);
        }
    }
    // Update is called once per frame
    void Update () {
		
	}
}
