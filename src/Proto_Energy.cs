/*
 * The energy request lists the send targets as strings and leaves the list null unless set; the
 * response has only status.
 */
using System.Collections.Generic;

public class Proto_SendEnergyReq : ProtoReqBase
{
    public List<string> send;
    public Proto_SendEnergyReq() : base()
    {
    }
}

public class Proto_SendEnergyResp :ProtoResponseBase
{
    public Proto_SendEnergyResp() : base()
    {
    }
}
