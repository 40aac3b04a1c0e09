/*
 * Opens an asset bundle from disk, logs all its assets, then compares a sub-asset list against a
 * texture loaded by name before unloading everything.
 */
using UnityEngine;

public class Test_LoadAll : MonoBehaviour {
    private void Start()
    {
        var bundle = AssetBundle.LoadFromFile(Application.dataPath + "/Test/TestAssetBundles/page_splash_asset");
        Debug.Log("所有资源");
        object last = null;
        foreach (var item in bundle.LoadAllAssets())
        {
            Debug.Log(item);
        }
        Debug.Log("tools_selected_light_ysk 所有资源");
        // Returns the main asset followed by its sub-assets; indexing [1] requires at least two
        // entries.
        var ss = bundle.LoadAssetWithSubAssets("tools_selected_light_ysk");
        last = ss[1];
        foreach (var item in ss)
        {
            Debug.Log(item);
        }

        var s = bundle.LoadAsset<Texture2D>("tools_selected_light_ysk");
        Debug.Log(s);
        // Logs whether the second sub-asset entry is the same object as the Texture2D loaded by
        // name.
        Debug.Log(last == s);

        // Passing true also destroys the assets loaded from this bundle.
        bundle.Unload(true);
    }
    // Update is called once per frame
    private void Update()
    {
    }
}
