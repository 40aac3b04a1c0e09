/*
 * One localisation row holds the text under StringID in each supported language, one string field
 * per language code. Protobuf reads fields by the tag numbers in ProtoMember, not by the order
 * they are declared in, so renumbering a tag breaks data already written.
 */
using ProtoBuf;

[global::ProtoBuf.ProtoContract()]  
public class ConfigLanguage
{
	[global::ProtoBuf.ProtoMember(1)] 
	public string zhtw;// zhtw
	[global::ProtoBuf.ProtoMember(2)] 
	public string fr;// fr
	[global::ProtoBuf.ProtoMember(3)] 
	public string en;// en
	[global::ProtoBuf.ProtoMember(4)] 
	public string nl;// nl
	[global::ProtoBuf.ProtoMember(5)] 
	public string pt;// pt
	[global::ProtoBuf.ProtoMember(6)] 
	public string ru;// ru
	[global::ProtoBuf.ProtoMember(7)] 
	public string tr;// tr
	[global::ProtoBuf.ProtoMember(8)] 
	public string de;// de
	[global::ProtoBuf.ProtoMember(9)] 
	public string StringID;// 文本ID
	[global::ProtoBuf.ProtoMember(10)] 
	public string it;// it
	[global::ProtoBuf.ProtoMember(11)] 
	public string ko;// ko
	[global::ProtoBuf.ProtoMember(12)] 
	public string zhcn;// zhcn
	[global::ProtoBuf.ProtoMember(13)] 
	public string ja;// ja
	[global::ProtoBuf.ProtoMember(14)] 
	public string es;// es
}
