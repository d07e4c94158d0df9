/*
 * Base for every save record; Json.NET writes its ID before any other field.
 */
using CALLENEX.Graph;
using Newtonsoft.Json;

public class BaseGraphSaveSchema
{
    [JsonProperty(Order = -100)]
    public string ID;
}
