/*
 * Holds one captured log message with its stack trace and draws them as two consecutive IMGUI
 * labels.
 */
using System;
using UnityEngine;

public class logdata
{
    public static logdata Init(string o, string s)
    {
        return new logdata { output = o, stack = s };
    }

    public void Show()
    {
        try
        {
            GUILayout.Label(this.output);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            Debug.Log(this.output);
            // Rethrowing ends Show here, so the stack label is never drawn after the message label
            // fails.
            throw;
        }
        GUILayout.Label(this.stack);
    }

    public string output = "";
    public string stack = "";
}
