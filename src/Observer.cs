/// <summary>
/// Observer callback taking an Observable and an untyped argument.
/// </summary>
public interface Observer
{
    void OnUpdate(Observable o, object arg);
}
