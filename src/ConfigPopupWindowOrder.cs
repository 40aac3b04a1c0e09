/*
 * Protobuf row for a popup queue entry, with a string ID, an integer enabled flag and its pop-up
 * order.
 */
using ProtoBuf;

[global::ProtoBuf.ProtoContract()]  
public class ConfigPopupWindowOrder
{
	[global::ProtoBuf.ProtoMember(1)] 
	public string Id;// 排队ID
	[global::ProtoBuf.ProtoMember(2)] 
	public int IsOpen;// 是否启用
	[global::ProtoBuf.ProtoMember(3)] 
	public int Order;// 弹出顺序
}
