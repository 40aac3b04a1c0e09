/*
 * Loads sprite assets from a Resources folder and from one asset path inside it, logging what
 * Resources.LoadAll and Resources.Load return. It also holds two ways to open the bundle named
 * page_city: Load, a coroutine that fetches it with UnityWebRequestAssetBundle, and TestLoad,
 * which reads it synchronously with AssetBundle.LoadFromFile. Both unload the bundle at once,
 * together with any assets loaded from it. Every path comes from PathTool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class TestResourcesLoadAll : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        // LoadAll on a folder path returns every asset under that folder.
        var sprs = Resources.LoadAll(PathTool.SpriteAssetFolderPath_Relative + "page_splash_asset");
        foreach (var spr in sprs)
        {
            Debug.Log(spr);
        }
        // Load returns a single object for this asset path, while the LoadAll below also returns
        // the sub-assets stored at the same path.
        var spr2 =Resources.Load(PathTool.SpriteAssetFolderPath_Relative + "page_splash_asset/page_splash_asset_ysk/tools_selected_light_ysk");
        Debug.Log(string.Format("obj = {0}", spr2));
        var sprs21 = Resources.LoadAll(PathTool.SpriteAssetFolderPath_Relative + "page_splash_asset/page_splash_asset_ysk/tools_selected_light_ysk");
        foreach (var spr in sprs21)
        {
            Debug.Log(spr);
        }
    }

    private IEnumerator Load()
    {
        var url = PathTool.AssetBundlePath_WWW + "/page_city";
        Debug.Log("path = " + url);
        var request = UnityWebRequestAssetBundle.GetAssetBundle(url);
        var asyncOperation = request.SendWebRequest();
        // Yielding the operation suspends the coroutine until the download finishes.
        yield return asyncOperation;
        // GetContent extracts the bundle from the finished request.
        var bundle = DownloadHandlerAssetBundle.GetContent(request);
        request.Dispose();
        Debug.Log("success--Load");
        bundle.Unload(true);
        
    }

    private void TestLoad()
    {
        // Uses the plain file path, since LoadFromFile reads from disk rather than a URL.
        var url = PathTool.AssetBundlePath + "/page_city";
        Debug.Log("path = " + url);
        var bundle = AssetBundle.LoadFromFile(url);
        Debug.Log("success--TestLoad");
        bundle.Unload(true);
    }
    // Update is called once per frame
    private void Update()
    {
    }
}
