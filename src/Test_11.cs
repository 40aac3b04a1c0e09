/*
 * Walks every component on this GameObject at Start and logs each one, handling entries that
 * Unity's overloaded equality reports as null, such as missing scripts.
 */
using UnityEngine;


public class Test_11: MonoBehaviour
{
    private void Start()
    {
        var components = GetComponents<Component>();
        foreach (var item in components)
        {
            if (item == null)
            {
                Debug.Log("component is null");
                Destroy(item);
            }
            else
            {
                Debug.Log(string.Format("{0}", item));
            }
        }


        
    }
    // Update is called once per frame
    private void Update()
    {

    }
}
