using System.IO;
using UnityEngine;

/// <summary>
/// Binary save/load of Unity values for the UI's Save/Load of component settings.
/// </summary>
public static class BinaryIOUtils
{
	// r, g, b, a as floats.
	public static void Write(BinaryWriter bw, Color c)
	{
		bw.Write(c.r);
		bw.Write(c.g);
		bw.Write(c.b);
		bw.Write(c.a);
	}

	public static Color Read_Color(BinaryReader br)
	{
		float r = br.ReadSingle();
		float g = br.ReadSingle();
		float b = br.ReadSingle();
		return new Color(r, g, b, br.ReadSingle());
	}

	// The count, then each string; a null array is written as empty.
	public static void WriteArray(BinaryWriter bw, string[] arr)
	{
		int n = arr != null ? arr.Length : 0;
		bw.Write(n);
		for (int i = 0; i < n; i++) {
			bw.Write(arr[i]);
		}
	}

	public static void ReadArray(BinaryReader br, ref string[] arr)
	{
		arr = new string[br.ReadInt32()];
		for (int i = 0; i < arr.Length; i++) {
			arr[i] = br.ReadString();
		}
	}

	// x, y, z as floats.
	public static void Write(BinaryWriter bw, Vector3 v)
	{
		bw.Write(v.x);
		bw.Write(v.y);
		bw.Write(v.z);
	}

	public static Vector3 Read_Vector3(BinaryReader br)
	{
		float x = br.ReadSingle();
		float y = br.ReadSingle();
		return new Vector3(x, y, br.ReadSingle());
	}

	// x, y as floats.
	public static void Write(BinaryWriter bw, Vector2 v)
	{
		bw.Write(v.x);
		bw.Write(v.y);
	}

	public static Vector2 Read_Vector2(this BinaryReader br)
	{
		float x = br.ReadSingle();
		return new Vector2(x, br.ReadSingle());
	}
}
