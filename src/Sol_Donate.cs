/*
 * One supporter entry of Page_Donate. It shows the Donate amount of its ConfigDonate row as text,
 * exactly as the table holds it. The item has no click handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sol_Donate : MonoBehaviour
{
    #region 界面控件

    public Text Txt_Donate;

    #endregion

    public ConfigDonate Config { get; private set; }

    void OnLoadedUIObj()
    {
    }

    #region 初始化

    public void InitData(ConfigDonate config)
    {
        if (config == null)
        {
            LogUtil.LogError("加载捐赠信息错误!config不能为null!");
            return;
        }

        Config = config;
        Txt_Donate.text = config.Donate;
    }

    #endregion

    /// <summary>
    /// 创建控件
    /// </summary>
    public static Sol_Donate Initialization(string assetName, Transform parent = null,
        bool setFormatTransformInfo = true, bool active = true)
    {
        GameObject go = ResourceManager.instance.LoadAsset<GameObject>(assetName);
        go = Instantiate(go);

        if (parent != null)
        {
            go.transform.SetParent(parent);

            if (setFormatTransformInfo)
            {
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }
        }

        go.gameObject.SetActive(active);

        Sol_Donate donate = go.AddComponent<Sol_Donate>();
        donate.Txt_Donate = go.transform.Find("Txt_Donate").GetComponent<Text>();

        donate.OnLoadedUIObj();

        return donate;
    }
}
