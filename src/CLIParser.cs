using System;
using System.Collections.Generic;

/// <summary>
/// Turns process launch arguments into key/value pairs; results are printed to the console.
/// </summary>
public class CLIParser
{
  private static readonly string Eol = Environment.NewLine;

  public static void ParseCommandLineArguments(out Dictionary<string, string> providedArguments)
  {
    providedArguments = new Dictionary<string, string>();

    var commandLineArgs = Environment.GetCommandLineArgs();

    Console.WriteLine(Eol +
                      "###########################" + Eol +
                      "#    Parsing CLI args     #" + Eol +
                      "###########################" + Eol + Eol);

    // j always runs one ahead of i so the next argument can be read as a value. Element 0 is
    // normally the executable path and only counts if it starts with a dash.
    for (int i = 0, j = 1; i < commandLineArgs.Length; ++i, ++j)
      if (commandLineArgs[i].StartsWith("-"))
      {
        //Specific to what you consider a "key"
        var key = commandLineArgs[i].TrimStart('-');
        //We check if there is a value to the key, by checking if the next arg does not start with a -
        var value = (j < commandLineArgs.Length && !commandLineArgs[j].StartsWith("-")) ? commandLineArgs[j].TrimStart('-') : "";

        var sb = $@"""{value}""";
        Console.WriteLine($@"Found flag ""{key}"" with value " + sb + ".");

        // Add throws on a repeated key, so passing the same flag twice fails the whole parse.
        providedArguments.Add(key, value);
      }
  }

  /// <summary>
  /// Accepts "key=value" in a single argument; leading dashes are stripped from the key only.
  /// Arguments without '=' are ignored.
  /// </summary>
  public static void ParseCommandLineArgumentsWithEquals(out Dictionary<string, string> providedArguments)
  {
    providedArguments = new Dictionary<string, string>();

    string[] commandLineArgs = Environment.GetCommandLineArgs();

    for (int i = 0, j = 1; i < commandLineArgs.Length; ++i, ++j)
    {
      var index = commandLineArgs[i].IndexOf('=');
      var valueStartIndex = index + 1;

      if (index >= 0)
      {
        //Specific to what you consider a "key"
        var key = commandLineArgs[i].Substring(0, index).TrimStart('-');
        // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c"; "a=" gives an empty
        // value.
        var value = commandLineArgs[i].Substring(valueStartIndex, commandLineArgs[i].Length - valueStartIndex);
        providedArguments.Add(key, value);
      }
    }
  }
}
