using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;
using System;

namespace FarmAway
{


	/// <summary>
	/// Allows to set arguments to FarmAway.SceneManager and restores them once
	/// the scene is loaded
	/// </summary>
	public static class SceneManager
	{
		/// <summary>
		/// Holds the arguments only until the next load call overwrites them; both load methods
		/// replace it, with null when none are given.
		/// </summary>
		public static object arguments = null;

		/// <summary>
		/// Load the specified level.
		/// </summary>
		/// <param name="level">Level.</param>
		/// <param name="args">Arguments.</param>
		public static void LoadLevel( string level, object args = null )
		{
			arguments = args;
			Application.LoadLevel( level );
		}

		/// <summary>
		/// Load the specified level. Allows for the Transition to finish and cleanup as well
		/// </summary>
		/// <param name="level">Level.</param>
		/// <param name="args">Arguments.</param>
		public static IObservable<AsyncOperation> LoadLevelAsync( string level, object args = null )
		{
			arguments = args;
			var status = Application.LoadLevelAsync( level );
			// Activation is held back so the caller can finish a transition before the new scene
			// replaces the current one.
			status.allowSceneActivation = false;
			return loadScene (status).ToObservable (true)
				.Take(1)
				.Select (_ => status);
		}

		static IEnumerator loadScene( AsyncOperation status ) 
		{
			yield return status; 
			Debug.Log("Loading complete");
		}

		public static T Arguments<T>( Func<T> defaultArguments )
		{
		    try
		    {
			    // A value of the wrong type makes the cast throw, which falls back to the
			    // defaults, as does a null value.
			    return arguments != null ? (T)arguments : defaultArguments ();
		    }
		    catch (Exception)
		    {
		        return defaultArguments ();
		    }
		}
	}
}
