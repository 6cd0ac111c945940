// Easy Save 2 stand-in (working replacement): one text file per save name under Application.persistentDataPath,
// one "tag=value" a line, values written as invariant culture text.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class ES2 {
    /// <summary>Writes one value; the file's other tags are kept.</summary>
    public static void Save<T>(T value, string identifier) {
        ES2File file = new ES2File(identifier);
        file.tags[file.tag] = ES2File.ToText(value);
        file.Write();
    }

    /// <summary>With "?tag=": whether that tag is in that file; without: whether the file exists.</summary>
    public static bool Exists(string identifier) {
        ES2File file = new ES2File(identifier);
        return file.tag == null ? File.Exists(file.path) : file.tags.ContainsKey(file.tag);
    }

    public static T Load<T>(string identifier) {
        ES2File file = new ES2File(identifier);
        return file.Read<T>(file.tag);
    }

    public static void SaveImage(Texture2D texture, string path) {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }
}

public class ES2Writer : IDisposable {
    string identifier;
    Dictionary<string, string> written = new Dictionary<string, string>();

    public static ES2Writer Create(string identifier) {
        return new ES2Writer { identifier = identifier };
    }

    public void Write<T>(T data, string tag) {
        written[tag] = ES2File.ToText(data);
    }

    /// <summary>Writes the file with the tags written, keeping its other tags.</summary>
    public void Save(bool checkForOverwrite) {
        ES2File file = new ES2File(identifier);
        foreach (KeyValuePair<string, string> entry in written) {
            file.tags[entry.Key] = entry.Value;
        }
        file.Write();
    }

    public void Dispose() {
    }
}

public class ES2Reader : IDisposable {
    ES2File file;

    public static ES2Reader Create(string identifier) {
        return new ES2Reader { file = new ES2File(identifier) };
    }

    public T Read<T>(string tag) {
        return file.Read<T>(tag);
    }

    public void Dispose() {
    }
}

/// <summary>A save file: its name, the tag of the identifier (null when none) and the tags read from the file.</summary>
class ES2File {
    public readonly string name;
    public readonly string tag;
    public readonly string path;
    public readonly Dictionary<string, string> tags = new Dictionary<string, string>();

    public ES2File(string identifier) {
        int query = identifier.IndexOf("?tag=", StringComparison.Ordinal);
        name = query < 0 ? identifier : identifier.Substring(0, query);
        tag = query < 0 ? null : identifier.Substring(query + 5);
        path = Path.Combine(Application.persistentDataPath, name);
        if (File.Exists(path)) {
            foreach (string line in File.ReadAllLines(path)) {
                int equals = line.IndexOf('=');
                if (equals > 0) {
                    tags[line.Substring(0, equals)] = line.Substring(equals + 1);
                }
            }
        }
    }

    public void Write() {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, string> entry in tags) {
            lines.Add(entry.Key + "=" + entry.Value);
        }
        File.WriteAllLines(path, lines);
    }

    public T Read<T>(string tag) {
        if (tag == null || !tags.TryGetValue(tag, out string text)) {
            throw new KeyNotFoundException("ES2: no tag \"" + tag + "\" in " + name);
        }
        return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }

    public static string ToText<T>(T value) {
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
