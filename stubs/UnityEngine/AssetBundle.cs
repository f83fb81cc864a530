// Stand-in for Unity's AssetBundle, as WWW.assetBundle gives it: a bundle file is a zip archive whose entries are assets named by their file name without extension, read as Resources reads its files; the first entry is the main asset.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		Dictionary<string, KeyValuePair<string, byte[]>> m_Entries = new Dictionary<string, KeyValuePair<string, byte[]>>();
		List<string> m_Names = new List<string>();
		Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

		// null when the bytes are not a bundle.
		internal static AssetBundle Read(byte[] bytes)
		{
			try
			{
				var ab = new AssetBundle();
				using (var zip = new ZipArchive(new MemoryStream(bytes)))
					foreach (var e in zip.Entries)
					{
						var data = new MemoryStream();
						using (var s = e.Open()) s.CopyTo(data);
						var name = Path.GetFileNameWithoutExtension(e.Name);
						ab.m_Names.Add(name);
						ab.m_Entries[name] = new KeyValuePair<string, byte[]>(Path.GetExtension(e.Name), data.ToArray());
					}
				return ab;
			}
			catch (InvalidDataException) { return null; }
		}

		// One object per asset for the bundle's life; null when missing or after Unload.
		public Object LoadAsset(string name)
		{
			Object asset;
			KeyValuePair<string, byte[]> e;
			if (destroyed || !m_Entries.TryGetValue(name, out e)) return null;
			if (!m_Loaded.TryGetValue(name, out asset) || asset == null)
			{
				asset = m_Loaded[name] = Resources.FromBytes(e.Value, e.Key);
				asset.name = name;
			}
			return asset;
		}
		public Object mainAsset { get { return m_Names.Count > 0 ? LoadAsset(m_Names[0]) : null; } }
		public Object[] LoadAllAssets() { return m_Names.Select(LoadAsset).ToArray(); }

		// The bundle is gone afterwards; the assets loaded from it too when unloadAllLoadedObjects.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var a in m_Loaded.Values) DestroyImmediate(a);
			destroyed = true;
		}
	}

	public partial class WWW
	{
		AssetBundle m_Bundle;
		// The downloaded bytes as a bundle; null while loading, on error, or when they are not one.
		public AssetBundle assetBundle
		{
			get { if (ReferenceEquals(m_Bundle, null) && isDone && error == null) m_Bundle = AssetBundle.Read(bytes); return m_Bundle; }
		}
	}
}
