/// <summary>
/// A phone first waits for a cable to be picked, then for the socket or neighbour it goes to.
/// </summary>
public enum EClientState
{
    SelectCable,
    SelectDestination
}
