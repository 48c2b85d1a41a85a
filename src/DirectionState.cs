/// <summary>
/// Whether the piece in play can roll one way. A class, so that Shape can list it before
/// LM.IsLocationClear writes its state; a state not yet checked is not valid.
/// </summary>
public class DirectionState
{
    public ShapeMoveDirection moveDirection = ShapeMoveDirection.None;
    public DirectionStateType currentState = DirectionStateType.Blocked;
}
