// Stands in for the community JsonHelper script: JSON for arrays, wrapped as {"Items":[...]}.
// Like Unity's JsonUtility it reads and writes public fields and builds objects without calling a constructor.
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

public static class JsonHelper
{
    private class Wrapper<T>
    {
        public T[] Items;
    }

    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers = { info => { if (info.Kind == JsonTypeInfoKind.Object) info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type); } }
        }
    };

    public static string ToJson<T>(T[] array)
    {
        return JsonSerializer.Serialize(new Wrapper<T> { Items = array }, Options);
    }

    public static T[] FromJson<T>(string json)
    {
        return JsonSerializer.Deserialize<Wrapper<T>>(json, Options).Items;
    }
}
