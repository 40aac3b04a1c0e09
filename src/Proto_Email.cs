/*
 * Mail fetch: the request adds a language to the common fields, and the response holds mail
 * entries and announcements. Announcements carry start and end times as strings, jump button data
 * and auto-popup settings.
 */
using System.Collections.Generic;

public class Proto_GetEmailReq : ProtoReqBase
{
    public string language;
    
    public Proto_GetEmailReq() : base()
    {
    }
}

public class Proto_GetEmailResp : ProtoResponseBase
{
    public List<EmailInfo> emails = new List<EmailInfo>();
    public List<AnnounceInfo> announces = new List<AnnounceInfo>();

    public Proto_GetEmailResp() : base()
    {
        // Recreating the lists that the initializers already set leaves both empty, not null, on a
        // new response.
        emails = new List<EmailInfo>();
        announces = new List<AnnounceInfo>();
    }
}

public class EmailInfo
{
    public string id;
    public int type;
    public string title;
    public string content;
    public string send_date;
    public long created_at;
    public string awards;
}

public class AnnounceInfo
{
    public string start_time;
    public string end_time;
    public string title;
    public string content;
    public string jump_button_text;
    public string jump_url;
    public string jump_button_icon;
    public bool is_auto_popup;
    public int auto_popup_level;
    public string id;
}
