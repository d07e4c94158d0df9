// Stand-in for the Unity engine's asset serialization: reads a ScriptableObject's JSON file by the engine's field rules (Json.NET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	internal static class AssetJson
	{
		static readonly FieldResolver Resolver = new FieldResolver();

		// Each loaded file's objects by "$id", so another file can refer to an object inside it.
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Object, Dictionary<string, Object>> FileIds = new System.Runtime.CompilerServices.ConditionalWeakTable<Object, Dictionary<string, Object>>();

		// Reads the file into a new asset (registered before its content is read, so references back to it resolve);
		// the ScriptableObjects it made get Awake then OnEnable once the whole file is read.
		internal static Object Load(string file, Type type, string defaultName, Action<Object> register)
		{
			var json = JObject.Parse(File.ReadAllText(file));
			var references = new ReferenceConverter();
			var serializer = new JsonSerializer
			{
				ContractResolver = Resolver,
				TypeNameHandling = TypeNameHandling.Auto,
				ObjectCreationHandling = ObjectCreationHandling.Replace,
				MissingMemberHandling = MissingMemberHandling.Ignore,
			};
			serializer.Converters.Add(new StringEnumConverter());
			serializer.Converters.Add(references);
			var asset = references.Create(json, type);
			if (string.IsNullOrEmpty(asset.name))
				asset.name = defaultName;
			register(asset);
			FileIds.AddOrUpdate(asset, references._ids);
			references.Populate(json, asset, serializer);
			references.CheckForward();
			foreach (var so in references.Created)
				Serializer.FillDefaults(so);
			foreach (var so in references.Created)
				ScriptableObject.Awaken(so);
			return asset;
		}

		// Object references: inline objects (with "$id", "$type", "name"), "$ref" to an "$id" and "$asset" for another file
		// ("$asset" with "$ref": the object of that "$id" inside the other file, which is loaded by then).
		sealed class ReferenceConverter : JsonConverter
		{
			internal readonly Dictionary<string, Object> _ids = new Dictionary<string, Object>();
			readonly HashSet<string> _forward = new HashSet<string>();
			internal readonly List<ScriptableObject> Created = new List<ScriptableObject>();

			public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
			public override bool CanWrite => false;
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
					return null;
				var json = JObject.Load(reader);
				var ids = _ids;
				if (json["$asset"] is JToken path)
				{
					var asset = Resources.Load((string)path, json["$ref"] == null ? objectType : typeof(Object));
					if (json["$ref"] == null || asset == null || !FileIds.TryGetValue(asset, out ids))
						return asset;
				}

				if (json["$ref"] is JToken id)
				{
					if (ids.TryGetValue((string)id, out var target))
						return target;
					if (ids != _ids)
						throw new JsonSerializationException("Unknown $ref " + id);
					return _ids[(string)id] = Forward((string)id, objectType);
				}
				var obj = Create(json, objectType);
				Populate(json, obj, serializer);
				return obj;
			}

			internal Object Create(JObject json, Type type)
			{
				if (json["$type"] is JToken typeName)
					type = Type.GetType((string)typeName, true);
				var obj = json["$id"] is JToken early && _forward.Remove((string)early) ? _ids[(string)early]
					: typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.New(type) : (Object)Serializer.NewInstance(type);
				if (obj is ScriptableObject so)
					Created.Add(so);
				if (json["$id"] is JToken id)
					_ids[(string)id] = obj;
				if (json["name"] is JToken name)
					obj.name = (string)name;
				return obj;
			}

			// A "$ref" met before its "$id" gets the object that the "$id" fills later in the file.
			Object Forward(string id, Type type)
			{
				_forward.Add(id);
				return typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.New(type) : (Object)Serializer.NewInstance(type);
			}

			internal void CheckForward()
			{
				if (_forward.Count > 0)
					throw new JsonSerializationException("Unknown $ref " + _forward.First());
			}

			internal void Populate(JObject json, Object obj, JsonSerializer serializer)
			{
				foreach (var meta in new[] { "$id", "$type", "name" })
					json.Remove(meta);
				using var reader = json.CreateReader();
				serializer.Populate(reader, obj);
			}
		}

		// Members are the engine's serialized fields; an auto-property's backing field goes by the property's name.
		sealed class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				if (objectType.IsPrimitive || objectType == typeof(string))
					return base.GetSerializableMembers(objectType);
				return Serializer.Fields(objectType, false).Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				if (member.Name.StartsWith("<") && member.Name.EndsWith(">k__BackingField"))
					property.PropertyName = member.Name.Substring(1, member.Name.IndexOf('>') - 1);
				property.Readable = true;
				property.Writable = true;
				property.Ignored = false;
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var contract = base.CreateObjectContract(objectType);
				if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
					contract.DefaultCreator = () => Serializer.NewInstance(objectType);
				return contract;
			}
		}
	}
}
