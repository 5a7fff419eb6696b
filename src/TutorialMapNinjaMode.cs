/// <summary>
/// The map tutorial hint pointing at the Ninja mode tab; it shows and hides as the first level's.
/// </summary>
public class TutorialMapNinjaMode : TutorialMapFirstLevel {
}
