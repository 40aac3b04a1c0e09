/// <summary>
/// Reports an order by gorder_id with client_status, sdk_failed_code, is_test and level; the
/// response returns gorder_id.
/// </summary>
public class Proto_ShopReplacementOrderReq : ProtoReqBase
{
    public string gorder_id;
    public string client_status;
    public string sdk_failed_code;
    public int is_test;
    public int level;

    public Proto_ShopReplacementOrderReq() : base()
    {
    }
}

public class Proto_ShopReplacementOrderResp : ProtoResponseBase
{
    public string gorder_id;

    public Proto_ShopReplacementOrderResp() : base()
    {
    }
}
