/// <summary>
/// The map scene's controller.
/// </summary>
public class MapController : SceneController
{
}
