/*
 * Reply to a wheel claim, using the same status codes as the info reply. Only spin_status is
 * required; get_awards, ap_id and left_time stay null, null and 0 when absent. Check get_awards
 * before splitting it as "id,number".
 */
using System;
using ProtoBuf;

[ProtoContract]
public class Proto_GetTurnplateAwardResp : ProtoResponseBase
{
    /// <summary>应答
    /// 1表可领取
    /// 2表已领取
    /// 3表倒计时
    /// </summary>
    [ProtoMember(4, IsRequired = true)]
    public Int32 spin_status;
    /// <summary>应答
    /// 转盘奖励
    /// 格式 id,number
    /// 如999,1
    /// </summary>
    [ProtoMember(5, IsRequired = false)]
    public String get_awards;
    //广告标识
    [ProtoMember(6, IsRequired = false)]
    public String ap_id;
    /// <summary>应答
    /// 转盘剩余时间
    /// 倒计时30分钟
    /// 单位换算为毫秒
    /// </summary>
    [ProtoMember(7, IsRequired = false)]
    public Int64 left_time;
}
