// Stand-in for the KTPlay SDK's KTPlayCallbackParams: a callback's parameters. The stand-in decodes
// no native payload, so every event reads as Unknown.

public class KTPlayCallbackParams
{
	public enum KTPlayEvent
	{
		Unknown,
		OnDeepLink
	}

	public KTPlayEvent KTPlayEventResult;
	public string linkScheme;

	public KTPlayCallbackParams(string raw)
	{
		KTPlayEventResult = KTPlayEvent.Unknown;
	}
}
