/*
 * Each physics step, finds the colliders in m_LayerMask that overlap a box centred on this object,
 * with half-extents of half its local scale, and logs each hit. Once play has started, the editor
 * gizmo draws the same box as a red wire cube.
 */
using UnityEngine;

public class OverlapBoxExample : MonoBehaviour
{
    bool m_Started;

    //Use the LayerMask to detect only the GameObjects in the LayerMask. Make a LayerMask in the Inspector
    public LayerMask m_LayerMask;

    /// <summary>
    /// m_Started is set only here, so OnDrawGizmos draws nothing before this component has started.
    /// </summary>
    void Start()
    {
        m_Started = true;
    }

    void FixedUpdate()
    {
        //Called every physics step. It reports collisions from the Box created by the OverlapBox below
        MyCollisions();
    }

    //Detect all Colliders overlapped by the box created at the chosen position. Only Colliders in the LayerMask are reported
    void MyCollisions()
    {
        //Use the OverlabBox to detect if there are any other colliders within this Box area.
        //Use the GameObject's centre, half the size (as a radius) and rotation. This creates an invisible box around your GameObject.
        Collider[] hitColliders = Physics.OverlapBox(gameObject.transform.position, transform.localScale / 2, Quaternion.identity, m_LayerMask);
        // The box uses localScale and an identity rotation, so parent scaling and the object's own
        // rotation leave the tested volume unchanged. Each log line appends the index straight
        // after the name: a third hit on "Wall" prints "Hit : Wall2".
        int i = 0;
        //Go through every collider in contact with the box
        while (i < hitColliders.Length)
        {
            //Output all of the collider names
            Debug.Log("Hit : " + hitColliders[i].name + i);
            //Move to the next collider in the array
            i++;
        }
    }

    void OnDrawGizmos()
    {
        //Draw a red wire cube at the transforms position
        Gizmos.color = Color.red;

        if (m_Started)
            //Check that it is being run in Play Mode, so it doesn't try to draw this in Editor mode
            Gizmos.DrawWireCube(transform.position, transform.localScale);
    }
}
