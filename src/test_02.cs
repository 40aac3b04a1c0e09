/*
 * Casts a UI ray at the mouse position on every frame the left button is held, logging how many UI
 * graphics lie under the pointer and marking each one. Update drives CheckGuiRaycastObjects, which
 * builds pointer data from the current mouse position and hands it to the assigned
 * GraphicRaycaster. Both public fields must be set in the Inspector before the first click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class test_02 : MonoBehaviour
{
    public UnityEngine.EventSystems.EventSystem eventSystem;
    public GraphicRaycaster graphicRaycaster;
	// Use this for initialization
	void Start () {
		
	}
    private bool CheckGuiRaycastObjects()
    {
        // Press and current position are both set to the mouse so the raycaster sees a pointer
        // that has not moved.
        var eventData = new UnityEngine.EventSystems.PointerEventData(eventSystem);
        eventData.pressPosition = Input.mousePosition;
        eventData.position = Input.mousePosition;

        var list = new List<UnityEngine.EventSystems.RaycastResult>();
        graphicRaycaster.Raycast(eventData, list);

        Debug.Log(list.Count);

        if (list.Count > 0)
        {
            foreach (var item in list)
            {
                // Needs a camera tagged MainCamera, and the line only shows in the Scene view.
                Debug.DrawLine(Camera.main.transform.position, item.gameObject.transform.position);
                print(string.Format("{0}/{1}",item.gameObject.name, item.gameObject.transform.position));
            }
        }


        return list.Count > 0;
    }
    // Update is called once per frame
    void Update () {
        // GetMouseButton stays true while held, so the raycast repeats every frame; the returned
        // bool is ignored here.
        if (Input.GetMouseButton(0))
        {
            CheckGuiRaycastObjects();
        }
    }
}
