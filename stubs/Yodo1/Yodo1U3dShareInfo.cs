// Stand-in for the publisher SDK's Yodo1U3dShareInfo: what a share would post (no share is posted, so it holds nothing).

public class Yodo1U3dShareInfo
{
}
