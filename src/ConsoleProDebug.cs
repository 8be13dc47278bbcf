using UnityEngine;

public static class ConsoleProDebug
{
	public static void Clear()
	{
	}

	public static void LogToFilter (string inLog, string inFilterName) 
	{
		// The console reads the CPAPI command from the line after the message; names and text go
		// in verbatim, without escaping.
		Debug.Log(inLog + "\n" + "CPAPI:{\"cmd\":\"Filter\" \"name\":\"" + inFilterName + "\"}");
	}

	/// <summary>
	/// Watch a property live. This will show up in a Watch panel in Console Pro
	/// </summary>
	/// <param name="inName">The name of the parameter</param>
	/// <param name="inValue">The value of the parameter</param>
	public static void Watch(string inName, string inValue)
	{
		Debug.Log(inName + " : " + inValue + "\n" + "CPAPI:{\"cmd\":\"Watch\" \"name\":\"" + inName + "\"}" );
	}
	

	/// <summary>
	/// Search the Console Pro window
	/// </summary>
	/// <param name="inText">The text to search for</param>
	/// <example> ConsoleProDebug.Search("click"); </example>
	public static void Search(string inText)
	{
		// The first line is empty, so only the command is sent.
		Debug.Log("\n" + "CPAPI:{\"cmd\":\"Search\" \"text\":\"" + inText + "\"}");
	}

}
