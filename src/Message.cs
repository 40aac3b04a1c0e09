/*
 * The message object MessageDispatcher builds for each send and hands to every handler.
 */

/// <summary>
/// 消息
/// </summary>
public class Message : IMessage
{
    public string Type { get; set; }
    public object Sender { get; set; }
    public object Data { get; set; }

    public Message(string type, object sender, object data)
    {
        Type = type;
        Sender = sender;
        Data = data;
    }

    public override string ToString()
    {
        return "Message,Type = " + Type + ",Sender = " + Sender + ",Data = " + Data;
    }
}
