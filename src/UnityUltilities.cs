/*
 * Extension methods that convert a string to Base64 through its UTF-8 bytes and back again.
 */
using System;
using System.Text;
using UnityEngine;

public static class UnityUltilities
{
    public static string ToBase64(this string data)
    {
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(data);
        return Convert.ToBase64String(plainTextBytes);
    }

    public static string FromBase64(this string data)
    {
        // Convert.FromBase64String throws FormatException on input that is not valid Base64, and
        // nothing here catches it.
        byte[] base64EncodedBytes = Convert.FromBase64String(data);
        return Encoding.UTF8.GetString(base64EncodedBytes);
    }
}
