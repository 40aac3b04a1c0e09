/*
 * Game-wide message bus keyed by message type text (see DispatcherName). AddListener registers a
 * handler for a type, RemoveListener drops it, and SendMessage delivers at once, on the caller's
 * thread, to every handler registered for the type when the send starts. Handlers may add or
 * remove listeners while handling: a listener removed during a send still gets that message, one
 * added during a send first hears the next one. Listener records come from MessageListener's pool
 * and go back to it on removal.
 */
using System.Collections.Generic;

/// <summary>
/// 消息分发器
/// </summary>
public static class MessageDispatcher
{
    /// <summary>
    /// 消息类型 -> 监听列表，按注册顺序
    /// </summary>
    private static readonly Dictionary<string, List<MessageListener>> _listenerDic =
        new Dictionary<string, List<MessageListener>>();

    #region 监听

    /// <summary>
    /// 添加监听。The same handler registered again for the same type is ignored, so it is called
    /// once per message and one RemoveListener undoes it.
    /// </summary>
    public static void AddListener(string type, MessageHandler handler)
    {
        if (string.IsNullOrEmpty(type) || handler == null)
        {
            LogUtil.LogWarning("添加消息监听失败,type或者handler为空,type = " + type);
            return;
        }

        if (!_listenerDic.TryGetValue(type, out var listenerList))
        {
            listenerList = new List<MessageListener>();
            _listenerDic.Add(type, listenerList);
        }

        if (FindListenerIndex(listenerList, handler) >= 0)
        {
            return;
        }

        var listener = MessageListener.Allocate();
        listener.MessageType = type;
        listener.Handler = handler;
        listenerList.Add(listener);
    }

    /// <summary>
    /// 移除监听，没有注册过就什么都不做
    /// </summary>
    public static void RemoveListener(string type, MessageHandler handler)
    {
        if (string.IsNullOrEmpty(type) || handler == null)
        {
            return;
        }

        if (!_listenerDic.TryGetValue(type, out var listenerList))
        {
            return;
        }

        var index = FindListenerIndex(listenerList, handler);
        if (index < 0)
        {
            return;
        }

        var listener = listenerList[index];
        listenerList.RemoveAt(index);
        MessageListener.Release(listener);

        if (listenerList.Count == 0)
        {
            _listenerDic.Remove(type);
        }
    }

    private static int FindListenerIndex(List<MessageListener> listenerList, MessageHandler handler)
    {
        for (var i = 0; i < listenerList.Count; i++)
        {
            // Delegate equality: same method on the same target.
            if (listenerList[i].Handler == handler)
            {
                return i;
            }
        }

        return -1;
    }

    #endregion

    #region 发送

    /// <summary>
    /// 发送不带发送者和数据的消息
    /// </summary>
    public static void SendMessage(string type)
    {
        SendMessage(null, type, null);
    }

    /// <summary>
    /// 发送消息，立即分发给当前注册的所有监听
    /// </summary>
    public static void SendMessage(object sender, string type, object data)
    {
        if (string.IsNullOrEmpty(type))
        {
            LogUtil.LogWarning("发送消息失败,type为空");
            return;
        }

        if (!_listenerDic.TryGetValue(type, out var listenerList) || listenerList.Count == 0)
        {
            return;
        }

        // 先复制处理方法，处理过程中增删监听不影响本次分发（监听记录会被回收重用，所以不能复制记录本身）
        var handlers = new MessageHandler[listenerList.Count];
        for (var i = 0; i < handlers.Length; i++)
        {
            handlers[i] = listenerList[i].Handler;
        }

        IMessage msg = new Message(type, sender, data);
        for (var i = 0; i < handlers.Length; i++)
        {
            handlers[i](msg);
        }
    }

    #endregion
}
