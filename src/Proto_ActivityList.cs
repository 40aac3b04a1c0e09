/*
 * Event list: the request has only the common fields, and the response lists the valid events.
 * Each ActivityInfo carries counters, limits, cooldowns and remaining times for one event.
 */
using System.Collections.Generic;

public class Proto_ActivityListReq : ProtoReqBase
{
    public Proto_ActivityListReq() : base()
    {
    }
}

public class Proto_ActivityListResp : ProtoResponseBase
{
    /// <summary>
    /// Starts as an empty list on a new response.
    /// </summary>
    public List<ActivityInfo> valid_list = new List<ActivityInfo>();
}

public class ActivityInfo
{
    public int event_id;
    public int cycling;
    public int limit_level;
    public long left_time;
    public int count_video_gold;
    public int limit_video_gold;
    public int count_video_energy;
    public int gift_package_received;
    public int limit_gift_package;
    public string gift_package_content;
    public long time_to_next_reset;
    public int cd_video_energy;
    public string award_video_get_energy;
    public string award_video_get_gold;
    public string errlog;
    public int limit_quest;
    public int cd;
    public int cur_charge_level;
    public int level_down_cd;
    public int level_down_left_time;
    public int auto_close_dur;
    public int max_watch_count;

    /// <summary>
    /// Per-level-range settings for the event, one entry per range.
    /// </summary>
    public List<ActivityDetailInfo> data_split_by_level = new List<ActivityDetailInfo>();
}

/// <summary>
/// Settings for one level range from min_level to max_level: a max count, level cooldowns and an
/// extra gold rate.
/// </summary>
public class ActivityDetailInfo
{
    public int min_level;
    public int max_level;
    public int max_count;
    public int cd_level;
    public int extra_gold_rate;
    public int pause_cd_level;
    public int gameover_cd_level;
}
