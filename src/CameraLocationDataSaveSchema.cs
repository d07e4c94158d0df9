/*
 * Serializable camera view (position and size), built by Json.NET through the marked constructor
 * or copied from a live camera location status, whose x and y go into a new position record.
 */
using Newtonsoft.Json;

public class CameraLocationDataSaveSchema : BaseGraphSaveSchema
{
    public Vector2SaveSchema Position;
    public float Size;

    [JsonConstructor]
    public CameraLocationDataSaveSchema(
        Vector2SaveSchema position,
        float size
    )
    {
        Position = position;
        Size = size;
    }

    public CameraLocationDataSaveSchema(CameraManager.CameraLocationStatus cameraLocation)
    {
        Position = new Vector2SaveSchema(cameraLocation.Position.x, cameraLocation.Position.y);
        Size = cameraLocation.Size;
    }
}
