/// <summary>
/// Sends a purchase receipt with gorder_id, sorder_id, production_id, is_patch, is_test and level.
/// The response echoes gorder_id and is_patch and adds awards and verify_result.
/// </summary>
public class Proto_ShopOrderVerifyReq : ProtoReqBase
{
    public string gorder_id;
    public bool is_patch;
    public string receipt;
    public int is_test;
    public int level;
    public string production_id;
    public string sorder_id;

    public Proto_ShopOrderVerifyReq() : base()
    {
    }
}

public class Proto_ShopOrderVerifyResp : ProtoResponseBase
{
    public string gorder_id;
    public bool is_patch;
    public string awards;
    public string verify_result;

    public Proto_ShopOrderVerifyResp() : base()
    {
    }
}
