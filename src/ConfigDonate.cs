/*
 * Protobuf row naming one donation level and its ID.
 */
using ProtoBuf;

[global::ProtoBuf.ProtoContract()]  
public class ConfigDonate
{
	[global::ProtoBuf.ProtoMember(1)] 
	public string Donate;//捐赠等级名称
	[global::ProtoBuf.ProtoMember(2)] 
	public string Id;//捐赠等级ID
}
