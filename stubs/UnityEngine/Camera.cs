// Engine stand-in: camera with orthographic viewport mapping
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The first enabled camera tagged "MainCamera" in the scene.</summary>
		public static Camera main
		{
			get { return Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// distance is ignored, so every camera maps as orthographic; a perspective camera in Unity
		/// widens with distance by its field of view.
		/// </summary>
		float HalfHeight(float distance) { return orthographicSize; }

		/// <summary>No screen or render target here: nothing is drawn.</summary>
		public void Render() { }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(local.z);
			if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			var local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * local;
		}
	}

	public static class Screen
	{
		public static int width { get { return Engine.ScreenWidth; } }
		public static int height { get { return Engine.ScreenHeight; } }
	}
}
