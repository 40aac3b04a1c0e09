/*
 * Router request with only the common fields, and a response that lists routes as key/url
 * dictionaries.
 */
using System.Collections.Generic;

public class Proto_GetRouterReq : ProtoReqBase
{
    public Proto_GetRouterReq() : base()
    {
    }
}

public class Proto_GetRouterResp : ProtoResponseBase
{
    public List<Dictionary<string, string>> router_list;

    public Proto_GetRouterResp() : base()
    {
        router_list = new List<Dictionary<string, string>>();
    }

    /// <summary>
    /// Builds a proto id to URL map, for example {key: Login, url: u1} becomes Login to u1. A
    /// repeated key throws ArgumentException, and a missing key or url throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, string> GetProtoId2UrlDic()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        foreach (Dictionary<string, string> router in router_list)
        {
            dic.Add(router["key"], router["url"]);
        }

        return dic;
    }
}
