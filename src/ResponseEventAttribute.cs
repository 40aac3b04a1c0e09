/*
 * Marks a method as the handler for the reply with the given proto id; only methods can carry it,
 * at most once each.
 */
using System;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public class ResponseEventAttribute : Attribute
{
    public int ProtoId = 0;
    public ResponseEventAttribute(int protoId)
    {
        this.ProtoId = protoId;
    }
}
