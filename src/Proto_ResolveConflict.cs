/// <summary>
/// Request naming the chosen account in select_user_id; the response carries only status.
/// </summary>
public class Proto_ResolveConflictReq : ProtoReqBase
{
    public string select_user_id;
    
    public Proto_ResolveConflictReq() : base()
    {
    }
}

public class Proto_ResolveConflictResp : ProtoResponseBase
{
    public Proto_ResolveConflictResp() : base()
    {
    }
}
