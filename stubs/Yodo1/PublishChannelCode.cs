// Stand-in for the publisher SDK's PublishChannelCode: the store channel the build is published on
// (the three carriers, or any other channel).

public enum PublishChannelCode
{
	Others,
	CMCC,
	CT,
	CU
}
