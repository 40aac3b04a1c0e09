/// <summary>
/// Daily sign-in. Both request classes send client_timestamp and continue_days on top of the common
/// fields. The sign-in info response returns awards, continue_days and client_timestamp, while the
/// award response carries only status.
/// </summary>
public class Proto_GetDailySignReq : ProtoReqBase
{
    public long client_timestamp;
    public int continue_days;

    public Proto_GetDailySignReq() : base()
    {
    }
}

public class Proto_GetDailySignResp : ProtoResponseBase
{
    public string awards;
    public int continue_days;
    public long client_timestamp;
    
    public Proto_GetDailySignResp() : base()
    {
    }
}

public class Proto_GetDailySignAwardReq : ProtoReqBase
{
    public long client_timestamp;
    public int continue_days;
    
    public Proto_GetDailySignAwardReq() : base()
    {
    }
}

public class Proto_GetDailySignAwardResp : ProtoResponseBase
{
    public Proto_GetDailySignAwardResp() : base()
    {
    }
}
