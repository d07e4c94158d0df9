/*
 * Formats seconds as mm:ss or hh:mm:ss clock strings.
 */
using System;

public static class StringHelper
{
    public static string ParseTime(this float time)
    {
        var tSpan = TimeSpan.FromSeconds(time);
        
        // The mm format keeps only the minutes component, so 3725 seconds shows as 02:05.
        return tSpan.ToString(@"mm\:ss");
    }

    public static string ParseTimeHours(float time)
    {
        var tSpan = TimeSpan.FromSeconds(time);
        
        return tSpan.ToString(@"hh\:mm\:ss");
    }
}
