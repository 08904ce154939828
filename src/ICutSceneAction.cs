/// <summary>
/// Contract for a cutscene step: a settable time value plus a parameterless action.
/// </summary>
public interface ICutSceneAction
{
    float timeForAction { get; set; }

    void DoAction();
}
