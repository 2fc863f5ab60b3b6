/// <summary>
/// Concrete car part that uses CarPartBase behavior unchanged.
/// </summary>
public class CarPartSimple : CarPartBase
{
}
