// Stand-in for prime31's device plug-ins (Etcetera, ChartBoost, Tapjoy, Flurry): the record that each plain stand-in keeps of
// what it was asked to show or log, one line a call: the method and its arguments, e.g. "showWebView(title, url)".
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public sealed class CallLog
{
	List<string> lines = new List<string>();

	public ReadOnlyCollection<string> calls { get { return lines.AsReadOnly(); } }

	internal void Add(string method, params object[] args)
	{
		string[] parts = new string[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			parts[i] = Format(args[i]);
		}
		lines.Add(method + "(" + string.Join(", ", parts) + ")");
	}

	static string Format(object value)
	{
		if (value == null) return "null";
		if (value is bool) return (bool)value ? "true" : "false";
		IDictionary dictionary = value as IDictionary;
		if (dictionary == null) return value.ToString();
		List<string> pairs = new List<string>();
		foreach (DictionaryEntry entry in dictionary)
		{
			pairs.Add(entry.Key + "=" + entry.Value);
		}
		pairs.Sort(string.CompareOrdinal);
		return "{" + string.Join(", ", pairs) + "}";
	}
}
