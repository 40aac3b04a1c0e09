/*
 * Asks for the prize wheel's state; it declares no fields, so the type itself is the request.
 */
using ProtoBuf;

[ProtoContract]
public class Proto_TurnplateInfoReq : ProtoReqBase
{
}
