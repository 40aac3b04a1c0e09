/// <summary>
/// Requests a gorder_id for production_id, sending is_test and level; the response returns
/// gorder_id and errlog.
/// </summary>
public class Proto_ShopGenGOrderIdReq : ProtoReqBase
{
    public string production_id;
    public int is_test;
    public int level;

    public Proto_ShopGenGOrderIdReq() : base()
    {
    }
}

public class Proto_ShopGenGOrderIdResp : ProtoResponseBase
{
    public string gorder_id;
    public string errlog;

    public Proto_ShopGenGOrderIdResp() : base()
    {
    }
}
