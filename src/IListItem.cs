/*
 * Because index and height are ref parameters, the handler can both read and update them.
 */
using UnityEngine;

public delegate void OnListLoad(ref int index, ref float height);
