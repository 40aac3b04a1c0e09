/*
 * Holds the server's ad reward reply: gift package unlock levels and state, remaining gold and
 * energy video counts, the energy video cooldown, award contents as strings, the reset countdown
 * and an ad id. Every field is required, so protobuf-net writes each one even when it holds its
 * default value.
 */
using ProtoBuf;

/// <summary>
/// Fields are matched on the wire by tag, not by name; here the tags start at 4 and skip 10.
/// </summary>
[ProtoContract]
public class Proto_AdsAwardResp : ProtoResponseBase
{
    //解锁礼包等级
    [ProtoMember(4, IsRequired = true)]
    public int limit_level;
    //今日剩余观看视频次数
    [ProtoMember(5, IsRequired = true)]
    public int count_video_gold;
    //今日剩余观看视频次数
    [ProtoMember(6, IsRequired = true)]
    public int count_video_energy;
    //是否已经领取了礼包  0 -- 未领取 1 -- 已领取
    [ProtoMember(7, IsRequired = true)]
    public int gift_package_received;
    //礼包解锁等级
    [ProtoMember(8, IsRequired = true)]
    public int limit_gift_package;
    //礼包内容
    [ProtoMember(9, IsRequired = true)]
    public string gift_package_content;
    //距离下一次重置的时间
    [ProtoMember(11, IsRequired = true)]
    public long time_to_next_reset;
    //精力视频cd
    [ProtoMember(12, IsRequired = true)]
    public int cd_video_energy;
    //视频领取精力内容
    [ProtoMember(13, IsRequired = true)]
    public string award_video_get_energy;
    //视频领取金币内容
    [ProtoMember(14, IsRequired = true)]
    public string award_video_get_gold;
    //广告标识
    [ProtoMember(15, IsRequired = true)]
    public string ap_id;
}
