/*
 * Opens mail: open_list starts empty and takes one OpenEmailInfo per mail id. The response returns
 * an AwardInfo with id, award text and ap_id.
 */
using System.Collections.Generic;
using UnityEngine;

public class Proto_OpenemailReq : ProtoReqBase
{
    public List<OpenEmailInfo> open_list = new List<OpenEmailInfo>();
    
    public Proto_OpenemailReq() : base()
    {
    }
}

public class OpenEmailInfo
{
    public string id;
}

public class Proto_OpenemailResp : ProtoResponseBase
{
    public List<AwardInfo> award_list;

    public Proto_OpenemailResp() : base()
    {
        award_list = new List<AwardInfo>();
    }
}

public class AwardInfo
{
    public string id;
    public string award;
    public string ap_id;
}
