// Stand-in for the KTPlay SDK's KTPlayRewardsItem: one dispatched reward.

public class KTPlayRewardsItem
{
}
