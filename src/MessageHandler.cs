/*
 * Signature of a MessageDispatcher listener.
 */

/// <summary>
/// 消息处理方法
/// </summary>
public delegate void MessageHandler(IMessage msg);
