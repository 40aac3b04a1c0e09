/*
 * Login request carrying a save archive string; the response returns user_id, archive, log,
 * openudid and the untyped ab and client_data objects.
 */
using UnityEngine;

public class Proto_LoginReq : ProtoReqBase
{
    public string archive;
    
    public Proto_LoginReq() : base()
    {
    }
}

public class Proto_LoginResp : ProtoResponseBase
{
    public string user_id;
    public object ab;
    public object client_data;
    public string archive;
    public string log;
    public string openudid;

    public Proto_LoginResp() : base()
    {
    }
}
