namespace Obrefen.Cloud.CommonVPClient.Capi
{
    using Newtonsoft.Json;

    /// <summary>
    /// The client's JSON text for its data objects.
    /// </summary>
    public class JsonSerializer
    {
        public string SerializeObject<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
