// Stand-in for the KTPlay SDK's KTPlayReward: the rewards a dispatch carries (items are KTPlayRewardsItem).
using System.Collections;

public class KTPlayReward
{
	public ArrayList items = new ArrayList();
}
