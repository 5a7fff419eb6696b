/// <summary>
/// The map menu's community button ("FriendInvite").
/// </summary>
public class FriendInviteButton : Button {
}
