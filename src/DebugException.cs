/*
 * In debug builds, records the first exception Unity logs and paints its message and stack trace
 * over the whole screen. Other builds deactivate the object. Later exceptions are ignored because
 * the static FirstException is set once.
 */
using UnityEngine;
using System;
 
public class DebugException : SingletonMonoPersistent<DebugException> {
 
	private static string FirstException = null;
 
	protected override void Awake(){
		base.Awake ();
		if(Debug.isDebugBuild)
			Application.logMessageReceived += HandleException;
		else
			gameObject.SetActive(false);
	}
 
	public void HandleException(string condition, string stackTrace, LogType type) {
		if (type == LogType.Exception && FirstException == null) {
			FirstException =  condition +"\n"+ stackTrace;
		}
	}
	protected void OnGUI(){
		if(FirstException != null) {
			GUI.skin.box.alignment = TextAnchor.UpperLeft;
			GUI.skin.box.fontSize = Screen.height/60;
			GUI.backgroundColor = Color.black;
			GUI.contentColor = Color.white;
			GUI.Box(new Rect(0,0,Screen.width, Screen.height), FirstException);
		}
	}
}
