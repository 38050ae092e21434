/*
 * Keeps save values as strings in memory, loaded lazily from saveData.txt by the data property and
 * written back as key=value lines only when Save runs. Getters return 0, 0f or an empty string for
 * missing or unparsable keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

// The save slots' keys, kept in one file under Application.persistentDataPath: one "key=value" line each.
public class SaveDict {
	protected Dictionary<string, string> _data = new Dictionary<string, string>();
	protected string _loadedFrom = null;

	protected string filePath {
		get { return Path.Combine(Application.persistentDataPath, "saveData.txt"); }
	}

	protected Dictionary<string, string> data {
		get {
			// _loadedFrom starts null, so the first access reads the file; a missing file gives an
			// empty dictionary.
			if(_loadedFrom != filePath) {
				overwriteData(File.Exists(filePath) ? File.ReadAllText(filePath) : "");
			}
			return _data;
		}
	}

	public bool HasKey(string key) {
		return data.ContainsKey(key);
	}

	public int GetInt(string key) {
		int value;
		return HasKey(key) && int.TryParse(data[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	public float GetFloat(string key) {
		float value;
		return HasKey(key) && float.TryParse(data[key], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	public string GetString(string key) {
		return HasKey(key) ? data[key] : "";
	}

	public void SetInt(string key, int value) {
		data[key] = value.ToString(CultureInfo.InvariantCulture);
	}

	public void SetFloat(string key, float value) {
		// Round-trip "R" with the invariant culture lets GetFloat parse the same value back in any
		// locale.
		data[key] = value.ToString("R", CultureInfo.InvariantCulture);
	}

	public void SetString(string key, string value) {
		// Each entry must stay on one line of the file.
		data[key] = value.Replace("\n", " ");
	}

	public void Save() {
		StringBuilder text = new StringBuilder();
		foreach(KeyValuePair<string, string> pair in data) {
			text.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
		}
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(filePath, text.ToString());
	}

	public void deleteDataStartingWith(string prefix) {
		// Keys are copied first because removing from the dictionary while enumerating it would
		// throw.
		foreach(string key in new List<string>(data.Keys)) {
			if(key.StartsWith(prefix)) {
				_data.Remove(key);
			}
		}
	}

	// Takes the text that Save writes.
	public void overwriteData(string newData) {
		_loadedFrom = filePath;
		_data.Clear();
		foreach(string line in newData.Split('\n')) {
			int split = line.IndexOf('=');
			// Lines without '=' or with an empty key are skipped; only the first '=' splits, so
			// values may contain '='.
			if(split > 0) {
				_data[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r');
			}
		}
	}
}
