/// <summary>
/// Claims a free shop item by production_id; the response returns the award string and ap_id.
/// </summary>
public class Proto_ShopFreeClaimReq : ProtoReqBase
{
    public string production_id;
    
    public Proto_ShopFreeClaimReq() : base()
    {
    }
}

public class Proto_ShopFreeClaimResp : ProtoResponseBase
{
    public string award;
    public string ap_id;

    public Proto_ShopFreeClaimResp() : base()
    {
    }
}
