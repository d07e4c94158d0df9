/*
 * Small save records: a per-slot preview and the system version and map seed, plus Vector2 and
 * tile-coordinate wrappers for JSON. Also holds active weather objects with their positions and
 * the time left to the next weather event.
 */
using System.Collections.Generic;

public class SavePreviewData
{
	public int Slot;
	public bool HasSave;
	public QuestsSaveSchema QuestsSaveSchema;
	public int MapSeed = -1;
}

public class SystemSaveSchema : BaseGraphSaveSchema
{
    public string Version;
    public int MapSeed = -1;
}

public class Vector2SaveSchema
{
	public readonly float X;
	public readonly float Y;

	/// <summary>
	/// Newtonsoft matches the constructor parameters x and y to the X and Y JSON properties, which
	/// is how the readonly fields get filled on load.
	/// </summary>
	[Newtonsoft.Json.JsonConstructor]
	public Vector2SaveSchema(float x, float y)
	{
		this.X = x;
		this.Y = y;
	}

	public Vector2SaveSchema(UnityEngine.Vector2 vector)
	{
		this.X = vector.x;
		this.Y = vector.y;
	}

	public UnityEngine.Vector2 ToVector2()
	{
		return new UnityEngine.Vector2(this.X, this.Y);
	}
}

public class Vector3IntSaveSchema
{
	public readonly int X;
	public readonly int Y;

	[Newtonsoft.Json.JsonConstructor]
	public Vector3IntSaveSchema(int x, int y)
	{
		this.X = x;
		this.Y = y;
	}

	/// <summary>
	/// Keeps only x and y, and ToVector3Int restores z as 0, so (3, 4, 2) round-trips to (3, 4, 0).
	/// </summary>
	public Vector3IntSaveSchema(UnityEngine.Vector3Int v)
	{
		this.X = v.x;
		this.Y = v.y;
	}

	public UnityEngine.Vector3Int ToVector3Int()
	{
		return new UnityEngine.Vector3Int(this.X, this.Y, 0);
	}
}

public class WeatherSaveSchema : BaseGraphSaveSchema
{
	public class ActiveWeatherObject
	{
		public string WeatherID;
		public Vector2SaveSchema StartPosition;
		public Vector2SaveSchema TargetPosition;
		public Vector2SaveSchema CurrentTargetPosition;
		public Vector2SaveSchema CurrentPosition;
	}

	public float NextEventTimeLeft;

	public List<ActiveWeatherObject> ActiveObjects = new List<ActiveWeatherObject>();
}
