using UnityEngine;

/// <summary>
/// Arguments class for a Main scene instance.
/// </summary>
/// <br/><br/> Instances of this can be passed using <code>FarmAway.SceneManager.LoadLevel( "Main", new MainArguments {} )</code>
public class MainArguments
{
	public TransitionAnimator Transition;
	
	public void MainLoaded( ) 
	{
		// Transition is optional; without one the scene simply loads with no animation to end.
		if ( Transition != null )
		{
			Transition.EndTransition();
		}
		Debuggable.debug ( this, "Main loaded" );
	}
}
