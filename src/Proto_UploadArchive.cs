/// <summary>
/// Uploads the save archive as a string; the response carries only status.
/// </summary>
public class Proto_UploadArchiveReq : ProtoReqBase
{
    public string archive;
    
    public Proto_UploadArchiveReq() : base()
    {
    }
}

public class Proto_UploadArchiveResp : ProtoResponseBase
{
    public Proto_UploadArchiveResp() : base()
    {
    }
}
