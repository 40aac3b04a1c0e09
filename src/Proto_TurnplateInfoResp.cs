/*
 * Reply to the wheel state request. spin_status is always written, while awards and left_time are
 * optional and stay null and 0 when the server leaves them out. Awards arrive as one "id,number"
 * string that the reader has to split.
 */
using System;
using ProtoBuf;

[ProtoContract]
public class Proto_TurnplateInfoResp : ProtoResponseBase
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
	public String awards;
	/// <summary>应答
	/// 转盘剩余时间
	/// 倒计时30分钟
	/// 单位换算为毫秒
	/// </summary>
	[ProtoMember(6, IsRequired = false)]
	public Int64 left_time;
}
