/*
 * At start, runs one map file from the Maps folder through CLZF2 compression and decompression. It
 * logs the original, compressed and decompressed sizes and whether the bytes match, then writes
 * the decompressed copy beside the original.
 */
using UnityEngine; 
using System.Xml.XPath; 
using System.Linq; 
using System;

[System.Serializable]
public class CompressionDemo : MonoBehaviour {  
	public virtual void Start () {
		var myFile = Global.directoryRoot + "Maps/" + "templeofthewind" + ".txt";
		var bytes = System.IO.File.ReadAllBytes(myFile);

		var compBytes = CLZF2.Compress(bytes);
		var decompressBytes = CLZF2.Decompress(compBytes);
		
		Debug.Log("original size: " + bytes.Length);
		Debug.Log("compressed size:" + compBytes.Length);

		Debug.Log("decompressed size: " +decompressBytes.Length);

		Debug.Log(bytes.SequenceEqual(decompressBytes));

		System.IO.File.WriteAllBytes((Global.directoryRoot + "Maps/" + "decompress_test.txt"), decompressBytes);
	}
}
