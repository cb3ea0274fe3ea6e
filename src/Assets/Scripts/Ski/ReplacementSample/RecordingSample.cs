using System.IO;

// One recorded sample of a replay, stamped with its time.
public class RecordingSample
{
	public float sample_time_ = 0.0f;

	public virtual void Write(BinaryWriter writer)
	{
		writer.Write(sample_time_);
	}

	public virtual void Read(BinaryReader reader)
	{
		sample_time_ = reader.ReadSingle();
	}
}


// The header of a recording: what a replay starts from.
public class RecordingSampleHeader
{
	public virtual void Write(BinaryWriter writer)
	{
	}

	public virtual void Read(BinaryReader reader)
	{
	}
}
