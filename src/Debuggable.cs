/*
 * Extension helpers that prefix log lines with a day.month time, the caller's type name and hash
 * code. Another helper names a GameObject by its place in the hierarchy.
 */
using System;
using UnityEngine;

public static class Debuggable {

	public static void debug(this object context, string line, Exception e) {
		Debug.Log (DateTime.Now.ToString ("dd.MM HH:mm:ss.fff") + " " + context.GetType ().Name + " (" + context.GetHashCode () + "): " + line + ". Exception: " + e);
	}
	public static void debug(this object context, string line) {
		Debug.Log (DateTime.Now.ToString ("dd.MM HH:mm:ss.fff") + " " + context.GetType ().Name + " (" + context.GetHashCode () + "): " + line);
	}

    /// <summary>
    /// Adds the frame count and a dashed rule so these lines stand out.
    /// </summary>
    public static void debugTMP(this object context, string line) {
        Debug.Log(Time.frameCount + " ------------------------------------------------------------------------------- " + DateTime.Now.ToString("dd.MM HH:mm:ss.fff") + " " + context.GetType().Name + " (" + context.GetHashCode() + "): " + line);
    }

    public static string path (this GameObject go, string leaf = "") {
		Transform parent = go.transform.parent;
		string needLeaf = go.name + (leaf == string.Empty? string.Empty : "."+leaf);
		// Recurses up the parents, joining names with dots: called on Button under Root/Panel, it
		// returns "Root.Panel.Button".
		return parent == null ? needLeaf : parent.gameObject.path (needLeaf);
	}
}
