namespace DALROVAN.Data
{
	// The JSON reader of the machine configs: MiniJSON's, as the rest of the client reads JSON.
	public static class DataProcessor
	{
		public static object Deserialize(string json)
		{
			return MiniJSON.Json.Deserialize(json);
		}
	}
}
