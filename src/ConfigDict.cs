using System.Collections.Generic;

// A JSON config object as ConfigHelper reads it from Resources.
public class ConfigDict : Dictionary<string, object>
{
	public ConfigDict(Dictionary<string, object> dict) : base(dict) {}
}
