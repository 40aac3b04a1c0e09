/*
 * Shop listing: the request has only the common fields, and the response lists ShopInfo items in
 * info, which starts empty. Each item keeps price and sort as strings and its free-item counts as
 * ints.
 */
using System.Collections.Generic;


public class Proto_ShopReq : ProtoReqBase
{
    public Proto_ShopReq() : base()
    {
    }
}

public class Proto_ShopResp : ProtoResponseBase
{
    public List<ShopInfo> info = new List<ShopInfo>();

    public Proto_ShopResp() : base()
    {
    }
}

public class ShopInfo
{
    public string id;
    public string prop_id;
    public string awards;
    public string tag;
    public string tag_des;
    public string identifier;
    public string price;
    public string logo;
    public string title;
    public string sort;
    public int buy_some_get_one_free;
    public int buy_some_get_one_free_count;
}
