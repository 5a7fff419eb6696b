// Stand-in for the publisher SDK's AndroidPayChannel: who takes the channel's payments.

public enum AndroidPayChannel
{
	Yodo1
}
