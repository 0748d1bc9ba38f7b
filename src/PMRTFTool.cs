/*
 * Builds an RTF document from console messages and writes it to a file in the given folder, with a
 * bold subject and first line, then each entry numbered by its list index and coloured by log
 * type.
 */
using PM.Utils;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class PMRTFTool : MonoBehaviour
{
	/// <summary>
	/// Colour table indices: cf1 is white, cf2 is orange (255,140,0), cf3 is red, and cf0 means the
	/// reader's default colour.
	/// </summary>
	private const string rtfHead = "{\n{\\colortbl;\\red255\\green255\\blue255;\\red255\\green140\\blue0;\\red255\\green0\\blue0;}\n\n";

	private const string rtfEnd = "}";

	public static void SaveLogToRTF(string folderPath, string fileName, List<Console.ConsoleMessage> entries, string subject, string firstMessage)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("{\n{\\colortbl;\\red255\\green255\\blue255;\\red255\\green140\\blue0;\\red255\\green0\\blue0;}\n\n");
		// A backslash ending a line acts as a paragraph break in RTF, so each appended line
		// becomes its own paragraph.
		stringBuilder.AppendLine("\\b " + subject + "\\b0 \\");
		stringBuilder.AppendLine("\\b " + firstMessage + "\\b0 \\");
		for (int i = 0; i < entries.Count; i++)
		{
			Console.ConsoleMessage consoleMessage = entries[i];
			// Backslashes and braces are escaped so message text cannot start control words or open or
			// close RTF groups.
			string arg = consoleMessage.message.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
			switch (consoleMessage.type)
			{
			case LogType.Error:
			case LogType.Exception:
				stringBuilder.AppendLine("\\b \\cf3 [" + i + "] " + arg + "\\b0 \\");
				stringBuilder.AppendLine(consoleMessage.stackTrace.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}") + "\\");
				break;
			case LogType.Assert:
			case LogType.Log:
			// Asserts, plain logs and any other LogType value use the default colour without bold.
			default:
				stringBuilder.AppendLine("\\cf0 [" + i + "] " + arg + "\\");
				break;
			case LogType.Warning:
				stringBuilder.AppendLine("\\b \\cf2 [" + i + "] " + arg + "\\b0 \\");
				break;
			}
		}
		stringBuilder.Append("}");
		// Slashes become hyphens, so "run/1.rtf" is saved as "run-1.rtf" rather than being read as
		// a subfolder.
		fileName = fileName.Replace('/', '-');
		string text = Path.Combine(folderPath, fileName);
		if (PMLogger.DEBUG)
		{
			PMLogger.Log("PMRTFTool : SaveLogToRTF: '" + text + "'", PMLogLevel.LOW);
		}
		// Any existing file at this path is overwritten.
		File.WriteAllText(text, stringBuilder.ToString());
	}
}
