/// <summary>
/// Pooled listener records that carry a message type, a filter and a handler. Allocate takes one
/// from a static pool and resets it to an empty type, filter -1 and a null handler. Release does
/// the same reset before returning it, so a reused instance never carries a stale handler.
/// </summary>
public class MessageListener
{
    public string MessageType;

    public int Filter;
    public MessageHandler Handler;

    private static ObjectPool<MessageListener> lisenerPool = new ObjectPool<MessageListener>(40, 10);

    public static MessageListener Allocate()
    {
        MessageListener listener = lisenerPool.Allocate();

        listener.MessageType = "";
        listener.Filter = -1;
        listener.Handler = null;

        if (listener != null)
        {
            return listener;
        }
        else
        {
            return new MessageListener();    
        }
    }

    public static void Release(MessageListener instace)
    {
        if (instace == null)
        {
            return;
        }
        
        instace.MessageType = "";
        instace.Filter = -1;
        instace.Handler = null;
        
        lisenerPool.Release(instace);
    }
}
