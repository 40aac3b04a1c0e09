/*
 * Protobuf key-value row, where both ID and value stay strings.
 */
using ProtoBuf;

[global::ProtoBuf.ProtoContract()]  
public class ConfigGlobal
{
	[global::ProtoBuf.ProtoMember(1)] 
	public string Id;// ID
	[global::ProtoBuf.ProtoMember(2)] 
	public string Value;// 值
}
