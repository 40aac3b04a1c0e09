/// <summary>
/// Request with only the common fields; the response returns is_force_update, res_version, url and
/// errlog.
/// </summary>
public class Proto_UpdateABReq : ProtoReqBase
{
    public Proto_UpdateABReq() : base()
    {    
    }
}

public class Proto_UpdateABResp : ProtoResponseBase
{
    public string errlog;
    public bool is_force_update;
    public string res_version;
    public string url;

    public Proto_UpdateABResp() : base()
    {
    }
}
