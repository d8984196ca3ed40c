/// <summary>
/// A store request that is run with Execute and torn down with Destroy.
/// </summary>
public interface IStoreRequest
{
    void Destroy();
    void Execute();
}
