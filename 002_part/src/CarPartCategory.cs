/// <summary>
/// Where on the bus a part goes.
/// </summary>
public enum CarPartCategory
{
    None,
    Window,
    Step,
    Pipe,
    TopPipe,
    BusWheels,
}
