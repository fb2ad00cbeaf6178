/// <summary>
/// Hint tutorial that sets a flag in UserStorage when it is shown.
/// </summary>
public class TutorialHint : TutorialBase
{
    protected override void CheckTutorialPlaying()
    {
        UserStorage.HintTutorial = true;
    }
}
