/*
 * Lets pointer down, up and click events on this object also reach the next UI object under the
 * pointer, but only when the pointer lies inside the screen rectangle of an active child of
 * stencilNode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class EventDispatch : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{

    public GameObject stencilNode = null;

    public void OnPointerDown(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerDownHandler);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerUpHandler);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerClickHandler);
    }

    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
    {
        // With no stencilNode, or with the pointer outside every child rectangle, nothing is
        // passed on.
        if (!checkPosInStencilNode(data.position))
        {
            return;
        }
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);
        GameObject current = data.pointerCurrentRaycast.gameObject;
        // Results come sorted front to back, so the first hit other than the current object gets
        // the event, once. Execute does not bubble to parents, so nothing happens if that hit
        // lacks the handler.
        for (int i = 0; i < results.Count; i++)
        {
            if (current != results[i].gameObject)
            {
                ExecuteEvents.Execute(results[i].gameObject, data, function);
                break;
            }
        }
    }

    public bool checkPosInStencilNode(Vector2 checkPos)
    {
        if (stencilNode != null)
        {
            Transform[] ChildList = stencilNode.GetComponentsInChildren<Transform>(false);
            foreach (Transform child in ChildList)
            {
                if (child != stencilNode.transform)
                {
                    // Treats sizeDelta as screen pixels around the pivot's screen point: a child
                    // at (500, 300) sized 200 by 100 accepts x in (400, 600) and y in (250, 350),
                    // with the edges excluded.
                    float width = child.GetComponent<RectTransform>().sizeDelta.x;
                    float height = child.GetComponent<RectTransform>().sizeDelta.y;
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(child.position);
                    float minX = screenPos.x - width * 0.5f;
                    float minY = screenPos.y - height * 0.5f;
                    float maxX = minX + width;
                    float maxY = minY + height;
                    if (checkPos.x > minX && checkPos.x < maxX && checkPos.y > minY && checkPos.y < maxY)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
