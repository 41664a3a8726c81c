/*
 * After each level load, this waits two seconds, then polls every 0.1 seconds until
 * Global.loadingIsDone is set. It then writes the name of every loaded Material to a text file,
 * one name per line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class TEST_LEAKS : MonoBehaviour
{
    [NonSerialized]
    public static int index;

    public virtual IEnumerator OnLevelWasLoaded()
    {
        yield return new WaitForSeconds(2.0f);
        while (!Global.loadingIsDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        var mats = FindObjectsOfType(typeof(Material)) as Material[];
        var matsNames = new string[mats.Length];
        var m = 0;
        while (m < mats.Length)
        {
            matsNames[m] = mats[m].ToString();
            m++;
        }
        // With map name "A" and index 0 the file is leaks_A0.txt; index is static and grows, so
        // each dump gets its own file.
        File.WriteAllLines(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("leaks_", Global.currentMapName), index), ".txt"), matsNames);
        index++;
    }
}
