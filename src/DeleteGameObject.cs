/*
 * Destroys the parent object or this object one frame after the call, unless this component is
 * destroyed first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UniRx;

public class DeleteGameObject : MonoBehaviour 
{
	public void DeleteObject ()
	{
		Observable.NextFrame().Subscribe(_ =>
		{
		    Destroy (transform.parent.gameObject);
		}).AddTo(this);
	}

	public void DeleteThisObject ()
	{
		Observable.NextFrame().Subscribe(_ =>
		{
		    Destroy (gameObject);
		}).AddTo(this);
	}
}
