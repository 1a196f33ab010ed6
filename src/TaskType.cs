/// <summary>
/// What a mission task counts; Mission.Progress reports one of these. None is no task.
/// </summary>
public enum TaskType
{
    None,
    Eat,
    KillPeacefulAnimal,
    KillPredator,
    KillBoss,
    GrowUp,
    MakeAChild,
    FindFemale,
    GrowAChild,
    GetChildToAGroup,
    MoveFemaleToHome
}
