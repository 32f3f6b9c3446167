/*
 * Keeps one value per key as a file, with no type tag. An int is written as 4 raw bytes, a bool as
 * 1 byte, and anything else as the length-prefixed text of Convert.ToString, so Load must use the
 * same T that Save used.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Key/value store: one file per key under Application.persistentDataPath, written with a binary
/// writer. A cut file raises EndOfStreamException on Load.
/// </summary>
public static class GameDataController
{
    private static string PathOf(string key)
    {
        return Path.Combine(Application.persistentDataPath, key);
    }

    public static void Save<T>(T value, string key)
    {
        // File.Create truncates an existing file, so each Save replaces the previous value of that
        // key.
        using (var writer = new BinaryWriter(File.Create(PathOf(key))))
        {
            switch ((object)value)
            {
                case int i: writer.Write(i); break;
                case bool b: writer.Write(b); break;
                // Load turns every type other than int and bool into a string, so Load<float> of a
                // saved 1.5 fails on the cast with InvalidCastException.
                default: writer.Write(Convert.ToString(value)); break;
            }
        }
    }

    public static T Load<T>(string key)
    {
        using (var reader = new BinaryReader(File.OpenRead(PathOf(key))))
        {
            Type t = typeof(T);
            object value = t == typeof(int) ? reader.ReadInt32()
                : t == typeof(bool) ? reader.ReadBoolean()
                : (object)reader.ReadString();
            return (T)value;
        }
    }

    public static bool Exists(string key)
    {
        return File.Exists(PathOf(key));
    }

    public static void Delete(string key)
    {
        // File.Delete does not throw when the file is missing, so deleting an absent key does
        // nothing.
        File.Delete(PathOf(key));
    }
}
