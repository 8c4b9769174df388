// Stand-in for Easy Save 2 (ES2, ES2Settings, ES2Reader, ES2Writer): saves and loads tagged values in
// files of its own small binary format under Application.persistentDataPath, or reads them from a
// TextAsset under Resources for SaveLocation.Resources.
//
// File format (little-endian, as System.IO.BinaryWriter writes it):
//   "ES2S" (4 ASCII bytes), then entries up to the end of the file, each:
//   tag (length-prefixed UTF-8 string; "" for an untagged, sequential value), type code (1 byte), value.
//   Type codes: 1 bool (1 byte), 2 int (4 bytes), 3 float (4 bytes), 4 long (8 bytes),
//   5 string (length-prefixed UTF-8), 6 Vector3 (3 floats x, y, z).
// A path "name?tag=key" names one tagged value in the file "name"; a path without a tag names the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class ES2Settings
{
	public enum SaveLocation { File, Resources }
	public SaveLocation saveLocation = SaveLocation.File;
}

public static class ES2
{
	public static void Save<T>(T value, string path)
	{
		ES2File.Split(path, out string file, out string tag);
		var entries = new List<ES2File.Entry>();
		if (tag != null)
		{
			entries = ES2File.TryRead(file, null) ?? entries;
			entries.RemoveAll(e => e.tag == tag);
		}
		entries.Add(new ES2File.Entry(tag ?? "", value));
		ES2File.Write(file, entries);
	}

	public static T Load<T>(string path)
	{
		ES2File.Split(path, out string file, out string tag);
		List<ES2File.Entry> entries = ES2File.TryRead(file, null) ?? throw new FileNotFoundException("ES2: no file at " + file);
		ES2File.Entry entry = entries.Find(e => e.tag == (tag ?? ""));
		if (entry == null) throw new KeyNotFoundException("ES2: " + (tag == null ? "no untagged value" : "no tag '" + tag + "'") + " in " + file);
		return ES2File.As<T>(entry, path);
	}

	public static bool Exists(string path) => Exists(path, null);
	public static bool Exists(string path, ES2Settings settings)
	{
		ES2File.Split(path, out string file, out string tag);
		List<ES2File.Entry> entries = ES2File.TryRead(file, settings);
		return entries != null && (tag == null || entries.Exists(e => e.tag == tag));
	}

	/// <summary>Deletes everything saved under the default folder (Application.persistentDataPath).</summary>
	public static void DeleteDefaultFolder()
	{
		var dir = new DirectoryInfo(Application.persistentDataPath);
		if (!dir.Exists) return;
		foreach (FileInfo f in dir.GetFiles()) f.Delete();
		foreach (DirectoryInfo d in dir.GetDirectories()) d.Delete(true);
	}

	/// <summary>Writes the texture's encoded image bytes to the path.</summary>
	public static void SaveImage(Texture2D texture, string path) => ES2File.WriteBytes(ES2File.FullPath(path), texture.EncodeToPNG());
}

public sealed class ES2Writer : IDisposable
{
	readonly string file;
	readonly List<ES2File.Entry> pending = new List<ES2File.Entry>();

	ES2Writer(string file) { this.file = file; }

	public static ES2Writer Create(string fileName)
	{
		ES2File.Split(fileName, out string file, out _);
		return new ES2Writer(file);
	}

	public void Write<T>(T value, string tag) => pending.Add(new ES2File.Entry(tag, value));
	public void Write<T>(T value) => pending.Add(new ES2File.Entry("", value));

	/// <summary>Writes the file: tagged values already in it that were not written again are kept.</summary>
	public void Save() => Save(true);
	/// <summary>With checkForOverwrite false the file holds exactly what this writer wrote.</summary>
	public void Save(bool checkForOverwrite)
	{
		var entries = new List<ES2File.Entry>();
		if (checkForOverwrite)
		{
			entries = ES2File.TryRead(file, null) ?? entries;
			entries.RemoveAll(e => e.tag == "" || pending.Exists(p => p.tag == e.tag));
		}
		entries.AddRange(pending);
		ES2File.Write(file, entries);
		pending.Clear();
	}

	public void Dispose() => pending.Clear();
}

public sealed class ES2Reader : IDisposable
{
	readonly string file;
	readonly List<ES2File.Entry> entries;
	readonly List<ES2File.Entry> sequence;
	int next;

	ES2Reader(string file, List<ES2File.Entry> entries)
	{
		this.file = file;
		this.entries = entries;
		sequence = entries.FindAll(e => e.tag == "");
	}

	public static ES2Reader Create(string path) => Create(path, null);
	public static ES2Reader Create(string path, ES2Settings settings)
	{
		ES2File.Split(path, out string file, out _);
		return new ES2Reader(file, ES2File.TryRead(file, settings) ?? throw new FileNotFoundException("ES2: no file at " + file));
	}

	public T Read<T>(string tag)
	{
		ES2File.Entry entry = entries.Find(e => e.tag == tag) ?? throw new KeyNotFoundException("ES2: no tag '" + tag + "' in " + file);
		return ES2File.As<T>(entry, file);
	}

	/// <summary>Reads the next untagged value, in the order they were written.</summary>
	public T Read<T>()
	{
		if (next >= sequence.Count) throw new EndOfStreamException("ES2: no more values in " + file);
		return ES2File.As<T>(sequence[next++], file);
	}

	public void Dispose() { }
}

/// <summary>Not ES2 API: the file format and paths shared by ES2, ES2Reader and ES2Writer.</summary>
internal static class ES2File
{
	internal sealed class Entry
	{
		public readonly string tag;
		public readonly object value;
		public Entry(string tag, object value) { this.tag = tag; this.value = value; }
	}

	static readonly byte[] magic = Encoding.ASCII.GetBytes("ES2S");

	internal static void Split(string path, out string file, out string tag)
	{
		tag = null;
		int q = path.IndexOf('?');
		file = q < 0 ? path : path.Substring(0, q);
		if (q < 0) return;
		foreach (string part in path.Substring(q + 1).Split('&'))
			if (part.StartsWith("tag=", StringComparison.Ordinal)) tag = part.Substring(4);
	}

	internal static string FullPath(string file) => Path.Combine(Application.persistentDataPath, file);

	/// <summary>The file's entries, or null when it does not exist or is not in this format.</summary>
	internal static List<Entry> TryRead(string file, ES2Settings settings)
	{
		byte[] bytes;
		if (settings != null && settings.saveLocation == ES2Settings.SaveLocation.Resources)
		{
			string ext = Path.GetExtension(file);
			TextAsset asset = (ext.Length > 0 ? Resources.Load<TextAsset>(file.Substring(0, file.Length - ext.Length)) : null) ?? Resources.Load<TextAsset>(file);
			bytes = asset?.bytes;
		}
		else
		{
			string full = FullPath(file);
			bytes = File.Exists(full) ? File.ReadAllBytes(full) : null;
		}
		if (bytes == null) return null;
		try { return Decode(bytes); }
		catch (Exception e) when (e is IOException || e is InvalidDataException)
		{
			Debug.LogWarning("ES2: " + file + " is not a save file: " + e.Message);
			return null;
		}
	}

	internal static void Write(string file, List<Entry> entries)
	{
		using var stream = new MemoryStream();
		using (var w = new BinaryWriter(stream, Encoding.UTF8, true))
		{
			w.Write(magic);
			foreach (Entry e in entries)
			{
				w.Write(e.tag);
				switch (e.value)
				{
					case bool b: w.Write((byte)1); w.Write(b); break;
					case int i: w.Write((byte)2); w.Write(i); break;
					case float f: w.Write((byte)3); w.Write(f); break;
					case long l: w.Write((byte)4); w.Write(l); break;
					case string s: w.Write((byte)5); w.Write(s); break;
					case Vector3 v: w.Write((byte)6); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
					default: throw new ArgumentException("ES2: cannot save a value of type " + (e.value?.GetType().Name ?? "null"));
				}
			}
		}
		WriteBytes(FullPath(file), stream.ToArray());
	}

	/// <summary>Writes a temporary file beside the target, then moves it over the target.</summary>
	internal static void WriteBytes(string full, byte[] bytes)
	{
		string dir = Path.GetDirectoryName(full);
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		string temp = full + ".tmp";
		File.WriteAllBytes(temp, bytes);
		File.Move(temp, full, true);
	}

	static List<Entry> Decode(byte[] bytes)
	{
		var entries = new List<Entry>();
		using var r = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8);
		byte[] head = r.ReadBytes(4);
		if (head.Length != 4 || head[0] != magic[0] || head[1] != magic[1] || head[2] != magic[2] || head[3] != magic[3])
			throw new InvalidDataException("bad header");
		while (r.BaseStream.Position < r.BaseStream.Length)
		{
			string tag = r.ReadString();
			byte type = r.ReadByte();
			object value = type switch
			{
				1 => r.ReadBoolean(),
				2 => r.ReadInt32(),
				3 => r.ReadSingle(),
				4 => r.ReadInt64(),
				5 => r.ReadString(),
				6 => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()),
				_ => throw new InvalidDataException("unknown type code " + type)
			};
			entries.Add(new Entry(tag, value));
		}
		return entries;
	}

	internal static T As<T>(Entry entry, string where)
	{
		if (entry.value is T t) return t;
		throw new InvalidCastException("ES2: " + where + (entry.tag == "" ? "" : "?tag=" + entry.tag) + " holds a " + entry.value.GetType().Name + ", not a " + typeof(T).Name);
	}
}
