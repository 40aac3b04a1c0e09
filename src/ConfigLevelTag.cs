/*
 * Protobuf row giving a level tag's integer ID, name and description.
 */
using ProtoBuf;

[global::ProtoBuf.ProtoContract()]  
public class ConfigLevelTag
{
	[global::ProtoBuf.ProtoMember(1)] 
	public string Des;// 标有签说明
	[global::ProtoBuf.ProtoMember(2)] 
	public int Id;// 标签Id
	[global::ProtoBuf.ProtoMember(3)] 
	public string Name;// 标签名称
}
