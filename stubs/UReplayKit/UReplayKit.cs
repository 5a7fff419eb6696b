// Stand-in for the UReplayKit plug-in (screen recording): never records.

public static class UReplayKit
{
	public static bool IsRecording
	{
		get { return false; }
	}

	public static void StopRecording()
	{
	}

	public static void Discard()
	{
	}
}
