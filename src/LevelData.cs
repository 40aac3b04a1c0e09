/*
 * Holds one level's id, step count and commit count for protobuf-net binary serialization.
 */
using UnityEngine;
using ProtoBuf;

[ProtoBuf.ProtoContract]
public class LevelData
{
	/// <summary>
	/// The numbers 1 to 3 identify fields in saved data, so changing them breaks existing data.
	/// </summary>
	[ProtoBuf.ProtoMember(1, IsRequired = true)]
    public int Id;

	[ProtoMember(2,IsRequired = true)]
	public int StepCount;

	[ProtoMember(3,IsRequired = true)]
	public int CommitCount;
}
