/*
 * Asks to claim the prize wheel reward; like the info request, it has no fields of its own.
 */
using ProtoBuf;

[ProtoContract]
public class Proto_GetTurnplateAwardReq : ProtoReqBase
{
}
