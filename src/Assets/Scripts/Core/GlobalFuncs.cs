/*
 * Static, stateless helpers: random picks and in-place shuffles built on Unity's Random, colours
 * turned into a "^C" hex tag, comma joins and splits for string lists and sets, single-axis
 * position setters for transforms, and loading of tab-separated tables from Resources. Nothing
 * here keeps state between calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GlobalFuncs{

	public enum Dir{Up,
		Right,
		Down,
		Left};
	
	public static T getRandom<T>(params T[] array){
		// The integer Range excludes its upper bound, so the index runs from 0 to Length-1. An
		// empty input gives index 0 and throws.
		return array[UnityEngine.Random.Range(0,array.Length)];
	}
	
	public static T getRandom<T>(List<T> list){
		return list[UnityEngine.Random.Range(0,list.Count)];
	}
	
	public static void partialShuffle<T>(List<T> list,int howManyTimes){
		// Each pass swaps two random slots. The slots can coincide, making that pass a no-op, so
		// the result is not a uniform shuffle.
		for( int i = 0; i < howManyTimes; ++i ){
			int idx1 = UnityEngine.Random.Range(0,list.Count);
			int idx2 = UnityEngine.Random.Range(0,list.Count);
			T temp = list[idx2];
			list[idx2] = list[idx1];
			list[idx1] = temp;
		}
	}
	
	public static void partialShuffle<T>(T[] array,int howManyTimes){
		for( int i = 0; i < howManyTimes; ++i ){
			int idx1 = Mathf.FloorToInt(UnityEngine.Random.Range(0,array.Length));
			int idx2 = Mathf.FloorToInt(UnityEngine.Random.Range(0,array.Length));
			T temp = array[idx2];
			array[idx2] = array[idx1];
			array[idx1] = temp;
		}
	}
	
	public static void shuffle<T>(List<T> list){
		// The list gets four swaps per element, so 10 items get 40 swaps.
		partialShuffle(list,list.Count*4);
	}
	
	public static void shuffle<T>(T[] array){
		partialShuffle(array,array.Length*4);
	}

	public static string ColorToStr(Color color){
		// Each 0–1 channel is scaled and truncated to a byte, so 0.5 gives 127 and becomes "7F".
		// Opaque red becomes "^CFF0000FF".
		byte r = (byte)(color.r * 255);
		byte g = (byte)(color.g * 255);
		byte b = (byte)(color.b * 255);
		byte a = (byte) (color.a * 255);
		
		return string.Format("^C{0}{1}{2}{3}",r.ToString("X2"),g.ToString("X2"),b.ToString("X2"),a.ToString("X2"));
	}
	
	public static Color alphaColor(Color color ,float alpha){
		return new Color(color.r,color.g,color.b,alpha);
	}

	
	public static string listToStringList(List<string> stringList){
		string[] stringArray = stringList.ToArray();
		return String.Join(",", stringArray);
	}
	
	public static List<string> stringListToList(string stringList){
		string[] stringArray = stringList.Split(',');
		List<string> returnList = new List<string>();
		// An empty input returns an empty list rather than the single empty item that Split gives.
		// Items that contain commas don't survive a round trip.
		if(stringList == string.Empty){
			return returnList;
		}
		foreach(string s in stringArray){
			returnList.Add(s);
		}
		return returnList;
	}
	
	
	public static string setToStringList(HashSet<string> stringSet){
		string[] stringArray = new string[stringSet.Count];
		stringSet.CopyTo(stringArray);
		return String.Join(",", stringArray);
	}
	
	public static HashSet<string> stringListToSet(string stringList){
		string[] stringArray = stringList.Split(',');
		HashSet<string> returnSet = new HashSet<string>();
		// Same split as stringListToList, but duplicate items collapse into one.
		if(stringList == string.Empty){
			return returnSet;
		}

		foreach(string s in stringArray){
			returnSet.Add(s);
		}
		return returnSet;
	}

	public static void setGlobalX(Transform obj,float x){
		obj.position = new Vector3(x,obj.position.y,obj.position.z);
	}
	
	public static void setLocalZ(Transform obj,float z){
		obj.localPosition = new Vector3(obj.localPosition.x,obj.localPosition.y,z);
	}
	
	public static void setGlobalZ(Transform obj,float z){
		obj.position = new Vector3(obj.position.x,obj.position.y,z);
	}

	// A tab-separated table from Resources: a header row of attribute names, then one row per ID (the first column).
	public static Dictionary<string, Dictionary<string, string>> readTable(string resourcePath){
		Dictionary<string, Dictionary<string, string>> table = new Dictionary<string, Dictionary<string, string>>();
		// Stripping carriage returns keeps CRLF files from leaving "\r" in each row's last cell.
		string[] lines = Resources.Load<TextAsset>(resourcePath).text.Replace("\r", "").Split('\n');
		string[] header = lines[0].Split('\t');
		for(int i = 1; i < lines.Length; ++i){
			string[] cells = lines[i].Split('\t');
			// Rows with an empty ID are skipped, including a trailing blank line.
			if(cells[0] == string.Empty){
				continue;
			}
			Dictionary<string, string> row = new Dictionary<string, string>();
			for(int j = 0; j < header.Length; ++j){
				// Short rows are padded with empty strings and extra cells past the header are
				// dropped. A repeated ID overwrites the earlier row.
				row[header[j]] = j < cells.Length ? cells[j] : string.Empty;
			}
			table[cells[0]] = row;
		}
		return table;
	}

	public static string tableAttribute(Dictionary<string, Dictionary<string, string>> table, string id, string attribute){
		// A missing row throws, but a missing column returns an empty string.
		if(!table.ContainsKey(id)){
			throw new UnityException("No row with ID " + id);
		}
		string value;
		return table[id].TryGetValue(attribute, out value) ? value : string.Empty;
	}
}
