/*
 * Saved mission state: last active mission, logo position, and camera view records keyed by
 * string.
 */
using System.Collections.Generic;

public class MissionsSchema : BaseGraphSaveSchema
{
    public string LastActiveMission;
    public Vector2SaveSchema LogoPosition;

    public Dictionary<string, CameraLocationDataSaveSchema> CameraLocationData =
        new Dictionary<string, CameraLocationDataSaveSchema>();
}
