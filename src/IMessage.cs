/*
 * What a MessageDispatcher handler receives: the message type it was registered for, the object
 * that sent it (may be null) and an optional payload.
 */

/// <summary>
/// 消息接口
/// </summary>
public interface IMessage
{
    /// <summary>
    /// 消息类型
    /// </summary>
    string Type { get; }

    /// <summary>
    /// 发送者，可以为空
    /// </summary>
    object Sender { get; }

    /// <summary>
    /// 附带的数据，可以为空
    /// </summary>
    object Data { get; }
}
