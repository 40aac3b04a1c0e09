/*
 * One level row for protobuf. Start and target values, the tag list and the number record are kept
 * as strings, while load order, difficulty and the undo and commit limits are integers.
 */
using ProtoBuf;

[global::ProtoBuf.ProtoContract()]  
public class ConfigLevel
{
	[global::ProtoBuf.ProtoMember(1)] 
	public string InitValue;// 初始值
	[global::ProtoBuf.ProtoMember(2)] 
	public string Target;// 目标值
	[global::ProtoBuf.ProtoMember(3)] 
	public int Section;// 关卡加载顺序
	[global::ProtoBuf.ProtoMember(4)] 
	public int Difficulty;// 难度
	[global::ProtoBuf.ProtoMember(5)] 
	public string Tag;// 标签数组
	[global::ProtoBuf.ProtoMember(6)] 
	public string Numbers;// 题库记录
	[global::ProtoBuf.ProtoMember(7)] 
	public int UndoLimit;// 撤回限制
	[global::ProtoBuf.ProtoMember(8)] 
	public int Id;// 关卡ID
	[global::ProtoBuf.ProtoMember(9)] 
	public int CommitLimit;// 提交限制
}
